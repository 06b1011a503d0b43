/*
 * Tests AccountManager's jobs that need no window against the stub server. Start points the
 * manager's static addresses at the stub, initializes it with a fresh package name and records
 * each login status it raises. WriteCache and ReadCache plant and read the Base64 JSON cache an
 * earlier run would leave. Provider reaches the private LoginoutDic by reflection, so a test can
 * hand a provider the redirect the web window would. Dispose deletes the package's cache folder,
 * so no test sees another's cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using TorlaVex.Account;
using TorlaVex.Account.Model;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;
using Xunit;

namespace Tests
{
    /// <summary>
    /// TorlaVex.Account's AccountManager: the jobs that need no window, through its public entry, against stubs/Server
    /// and the BRILEZO2 stand-in. Each test starts the manager for a package name of its own, so
    /// each has its own cache file.
    /// </summary>
    public class AccountTests : IDisposable
    {
        // Mono has no WPF; AccountManager names a WPF window type (see stubs/WpfOnMono).
        static AccountTests() => WpfOnMono.StandIn.Install();

        /// <summary>
        /// A new Guid per test instance gives each test its own cache folder under
        /// TorlaVexCacheData, which lets tests run without sharing a cached account.
        /// </summary>
        private readonly string package = "tests.account." + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The cached Id carries the package name, so the stub's per-user state (paid users,
        /// counts) is kept apart for each test.
        /// </summary>
        private string CachedId => "wx-" + package;
        /// <summary>
        /// Gets every LoginStatus the manager raises after Start subscribes, in order. Tests
        /// compare the joined list, e.g. "LogingIn,LoginError".
        /// </summary>
        private readonly List<LoginStatus> statuses = new List<LoginStatus>();

        /// <summary>
        /// The tests expect the manager to keep its cache at this path, built from the package name
        /// given to Initialize.
        /// </summary>
        private string CacheFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create),
            "TorlaVexCacheData", package, "torlavex.dat");

        /// <summary>
        /// These addresses are static and shared by the whole test run, so each test sets them
        /// again before initializing, in case an earlier test changed them.
        /// </summary>
        private AccountManager Start()
        {
            ServerCommunicateManager.Release_Lantanex_GetUserInfo_URL = Stub.Url + "/appPay/api/user/info/threePartiesLogin";
            ServerCommunicateManager.Release_Lantanex_ReduceUseCount_URL = Stub.Url + "/appPay/api/user/info/reduceUseNumber";
            ServerCommunicateManager.EvritraIDUri = Stub.Url + "/cloud-intermodal-core/api/v1/oauth/token";
            // The WeChat host is the stub server, which answers the code exchange, the profile and
            // the head image.
            TorlaVex.Account.StaticConfig.StaticConfig.WeChatApi_Host = Stub.Url;
            AccountManager.Initialize("2021000000000000", package, "salt", "1001", "2002", "key", "1.0.0");
            // A handler is added on every call, so calling Start twice adds to the same list
            // twice.
            AccountManager.Instance.LoginStatusChanged += (s, e) => statuses.Add(e.LoginStatus);
            return AccountManager.Instance;
        }

        /// <summary>What an earlier run left: the Base64 JSON cache of a signed-in account.</summary>
        private void WriteCache(AccountCategory loginType, DateTime cacheTime)
        {
            // The folder may not exist yet, because nothing has run for this fresh package name.
            Directory.CreateDirectory(Path.GetDirectoryName(CacheFile));
            // Only cacheTime and loginType vary between tests. The token "cached-token" lets later
            // steps see when the server has replaced it.
            var json = JsonConvert.SerializeObject(new AccountInfo { Id = CachedId, UserName = "u-cached", LoginType = loginType, CacheTime = cacheTime, Token = "cached-token" });
            File.WriteAllText(CacheFile, Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
        }

        /// <summary>The manager's sign-in provider for a category, to which the web window (WPF) hands its redirect.</summary>
        private static object Provider(AccountManager manager, AccountCategory category) =>
            ((System.Collections.IDictionary)typeof(AccountManager).GetField("LoginoutDic", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager))[category];

        /// <summary>
        /// Undoes WriteCache's encoding: Base64 text, then UTF-8 bytes, then JSON.
        /// </summary>
        private AccountInfo ReadCache() =>
            JsonConvert.DeserializeObject<AccountInfo>(Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(CacheFile))));

        public void Dispose()
        {
            // Deletes the whole package folder, not only the file, so nothing is left behind even
            // if the test made other files there.
            var dir = Path.GetDirectoryName(CacheFile);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AutoSignIn_TakesTheCachedAccountThenRefreshesItFromTheServer()
        {
            // A cache two days old, which the test expects to be accepted.
            WriteCache(AccountCategory.Wechat, DateTime.Now.AddDays(-2));
            var manager = Start();

            Assert.True(manager.LoginByAuto());
            Assert.Equal(LoginStatus.LoginSuccess, manager.LoginStatus);
            Assert.Equal(CachedId, manager.CurrentAccount.Id);
            // The server refresh finishes after LoginByAuto has returned, so the test polls until
            // the token changes. It then polls again until the cache holds that new token.
            Stub.WaitFor(() => manager.CurrentAccount.Token != "cached-token", "the refreshed token");
            Stub.WaitFor(() => ReadCache().Token == manager.CurrentAccount.Token, "the token cached");
            Assert.False(manager.CurrentAccount.IsVip);
            // Auto sign-in from the cache raises only LoginSuccess, with no LogingIn before it.
            Assert.Equal("LoginSuccess", string.Join(",", statuses));
        }

        [Fact]
        public void AutoSignIn_FailsWithoutAUsableCache()
        {
            var manager = Start();
            // No cache file exists yet for this package name, so auto sign-in has nothing to take.
            Assert.False(manager.LoginByAuto());
            Assert.Equal(LoginStatus.LoginError, manager.LoginStatus);

            // An eight-day-old cache is refused here, while the two-day-old one in the test above
            // is taken.
            WriteCache(AccountCategory.Wechat, DateTime.Now.AddDays(-8));
            Assert.False(manager.LoginByAuto());
            Assert.Equal(LoginStatus.LoginError, manager.LoginStatus);
        }

        [Fact]
        public void AlipaySignIn_TheRedirectsAccountCarriesItsTokenForACountedUse()
        {
            var manager = Start();
            // The web window (WPF) hands the Alipay provider the redirect it reached.
            var alipay = Provider(manager, AccountCategory.Alipay);
            // GetAccountByRedirectUrl is called by reflection, because the provider's type is
            // reached only through the private dictionary.
            var account = (AccountInfo)alipay.GetType().GetMethod("GetAccountByRedirectUrl").Invoke(alipay,
                new object[] { "https://pay.payportal.example/appPay/api/authorize/callback/alipay?userId=ali-" + package });

            // The username the test expects for the Alipay user id "ali-<package>" is
            // "tv-ALI-ali-<package>".
            Assert.Equal("tv-ALI-ali-" + package, account.UserName);
            // The token from the redirect's account must be accepted for a counted use of function
            // 0610.
            Assert.True(manager.ReduceFunctionUseNumber("0610", account.Token).Result);
        }

        [Fact]
        public void WechatSignIn_TheRedirectsCodeGivesTheUserWithTheirProfile_EvenWithoutAHeadImage()
        {
            var manager = Start();
            // The web window (WPF) hands the WeChat provider the redirect it reached.
            var wechat = Provider(manager, AccountCategory.Wechat);
            Func<string, AccountInfo> signIn = code => (AccountInfo)wechat.GetType().GetMethod("GetAccountByRedirectUrl").Invoke(wechat,
                new object[] { "https://www.login-redirect.example/?code=" + code + "&state=STATE" });

            var account = signIn(package);
            // The stub turns code X into openid "wx-X" and nickname "user-wx-X". For the code
            // "tests.account.ab" this gives the Id "wx-tests.account.ab", the UserName
            // "tv-WX-wx-tests.account.ab" and the NickName "user-wx-tests.account.ab".
            Assert.Equal(("wx-" + package, "tv-WX-wx-" + package, "user-wx-" + package), (account.Id, account.UserName, account.NickName));
            Assert.False(string.IsNullOrEmpty(account.HeadImage));

            // The set is shared with the stub's request handlers, which lock it too.
            lock (Stub.Server.WeChatWithoutHeadImage)
            {
                Stub.Server.WeChatWithoutHeadImage.Add("wx-plain-" + package);
            }
            var plain = signIn("plain-" + package);
            Assert.Equal("user-wx-plain-" + package, plain.NickName);
            // The stub sends an empty headimgurl for this openid, and the test expects HeadImage
            // to end up null rather than empty.
            Assert.Null(plain.HeadImage);
        }

        [Fact]
        public void MicrosoftStoreSignIn_IsTheLocalUserWithoutVipAndIsNotCached()
        {
            var manager = Start();

            Assert.True(manager.LoginByManual(AccountCategory.google).Result);
            Assert.Equal(LoginStatus.LoginSuccess, manager.LoginStatus);
            Assert.Equal(Environment.UserName, manager.CurrentAccount.UserName);
            Assert.False(manager.CurrentAccount.IsVip);
            Assert.True(manager.RefreshCurrentAccountWithoutNotify().Result);
            // Neither the sign-in nor the refresh wrote a cache file for this account.
            Assert.False(File.Exists(CacheFile));
        }

        [Fact]
        public void DeviceIdSignIn_UsesTheSdkDeviceId()
        {
            var manager = Start();
            // The test expects the device id to become the account Id after sign-in.
            var deviceId = manager.GetDeviceId(AccountCategory.Evritra);
            Assert.False(string.IsNullOrEmpty(deviceId));

            Assert.True(manager.LoginByDeviceId(AccountCategory.Evritra).Result);
            Assert.Equal(LoginStatus.LoginSuccess, manager.LoginStatus);
            Assert.Equal(deviceId, manager.CurrentAccount.Id);
            Assert.False(string.IsNullOrEmpty(manager.CurrentAccount.UserName));
            Assert.False(manager.CurrentAccount.IsVip);
        }

        [Fact]
        public void DeviceIdSignIn_RefusedEndsInLoginError()
        {
            var manager = Start();
            // Points the user-info address at a path the test expects the server to refuse.
            ServerCommunicateManager.Release_Lantanex_GetUserInfo_URL = Stub.Url + "/refused";
            try
            {
                Assert.False(manager.LoginByDeviceId(AccountCategory.Evritra).Result);
            }
            finally
            {
                // Later tests of other classes keep the back end's address.
                ServerCommunicateManager.Release_Lantanex_GetUserInfo_URL = Stub.Url + "/appPay/api/user/info/threePartiesLogin";
            }
            // A refused device-id sign-in first reports LogingIn, then LoginError.
            Assert.Equal("LogingIn,LoginError", string.Join(",", statuses));
        }

        [Fact]
        public void Refresh_AsksTheServerAgainAndKeepsTheCache()
        {
            WriteCache(AccountCategory.Wechat, DateTime.Now);
            var manager = Start();
            manager.LoginByAuto();
            Stub.WaitFor(() => manager.CurrentAccount.Token != "cached-token", "the refreshed token");
            // Clears statuses so that only the refresh's own status changes are compared below.
            statuses.Clear();
            // Deletes the cache file, so the check on ReadCache below shows that the refresh wrote
            // a new one.
            File.Delete(CacheFile);
            lock (Stub.Server.TorlaVexPaidUsers)
            {
                Stub.Server.TorlaVexPaidUsers.Add("tv-WX-" + CachedId);
            }

            Assert.True(manager.RefreshCurrentAccount().Result);
            Assert.Equal("LogingIn,LoginSuccess", string.Join(",", statuses));
            Assert.True(manager.CurrentAccount.IsVip);
            Assert.True(manager.CurrentAccount.VipExpired > DateTime.Now);
            // The rewritten cache carries the VIP state that the server now reports.
            Assert.True(ReadCache().IsVip);
        }

        [Fact]
        public void CachedLoginType_FindsItsProviderForRefreshAndLogout()
        {
            // Each login type is cached, auto-signed-in, refreshed and logged out in turn, to
            // check that the manager finds a provider for each type.
            foreach (var loginType in new[] { AccountCategory.Torlavex, AccountCategory.WechatOfficial })
            {
                WriteCache(loginType, DateTime.Now);
                var manager = Start();
                manager.LoginByAuto();
                Stub.WaitFor(() => manager.CurrentAccount.Token != "cached-token", "the refreshed token");

                // The login type is passed as the assertion message, so a failure shows which type
                // had no provider.
                Assert.True(manager.RefreshCurrentAccount().Result, loginType.ToString());
                manager.Logout();
                Assert.Equal(LoginStatus.LoginError, manager.LoginStatus);
            }
        }

        [Fact]
        public void Logout_ForgetsTheAccountAndItsCache()
        {
            WriteCache(AccountCategory.Wechat, DateTime.Now);
            var manager = Start();
            manager.LoginByAuto();
            Stub.WaitFor(() => manager.CurrentAccount.Token != "cached-token", "the refreshed token");

            manager.Logout();
            Assert.Equal(LoginStatus.LoginError, manager.LoginStatus);
            Assert.Equal("0", manager.CurrentAccount.Id);
            Assert.False(manager.CurrentAccount.IsVip);
            Assert.False(File.Exists(CacheFile));
        }

        [Fact]
        public void ReduceFunctionUseNumber_TakesTheServersNewCounts()
        {
            WriteCache(AccountCategory.Wechat, DateTime.Now);
            var manager = Start();
            manager.LoginByAuto();
            Stub.WaitFor(() => manager.CurrentAccount.Token != "cached-token", "the refreshed token");

            Assert.True(manager.ReduceFunctionUseNumber("0610", manager.CurrentAccount.Token).Result);
            Assert.True(manager.ReduceFunctionUseNumber("0610", manager.CurrentAccount.Token).Result);
            // TorlaVexStartUses is the stub's starting count, and the two reductions above each
            // take one. If the stub starts at 10, both the account and its cache must show 8.
            var left = Stub.Server.TorlaVexStartUses - 2;
            Assert.Equal(left, manager.CurrentAccount.Functions.Single(f => f.FunctionId == "0610").UseNumber);
            Assert.Equal(left, ReadCache().Functions.Single(f => f.FunctionId == "0610").UseNumber);
        }
    }
}
