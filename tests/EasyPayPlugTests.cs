using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using CommonLibrary.Enums;
using EasyPay;
using EasyPay.BrileZo;
using EasyPay.Config;
using EasyPay.Enums;
using EasyPay.Model;
using EasyPay.ViewModel;
using EasyPayPlug;
using NetPowAnalysis;
using NetPowAnalysisMain;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Xunit;

namespace Tests
{
    /// <summary>EasyPayPlug as the host drives it (AccountHelper, LoginRelated), against stubs/Server.</summary>
    public class EasyPayPlugTests
    {
        private static readonly List<bool> logins = new List<bool>();
        private static readonly List<bool> vips = new List<bool>();

        static EasyPayPlugTests()
        {
            // Mono has no WPF; EasyPay's account names WPF window types (see stubs/WpfOnMono).
            WpfOnMono.StandIn.Install();
            EasyPayAddresses.PointAtStub();
            NetPowAnalysis.PostClient.WMAPI = Stub.Url + "/api/log/gzip/receive";
            NetPowAnalysisMain.Utils.PostClient.url = Stub.Url;
            TrackManager.Instance.Init("test.app", DataServicesPlatform.OB, new Version(1, 0, 0));
            NetPowAnalysisManager.Init("test.app", "WO", new Version(1, 0, 0));
            AccountHelper.LoginStatusChanged += v => { lock (logins) { logins.Add(v); } };
            AccountHelper.VipStatusChanged += v => { lock (vips) { vips.Add(v); } };
            Init(DataServicesPlatform.OB);
        }

        private static void Init(DataServicesPlatform platform) =>
            AccountHelper.Init("com.example.pdf", platform, DateTime.Now.AddDays(-3).ToString());

        /// <summary>Signs out, leaves user's token as a past session would, and lets the plug-in sign in.</summary>
        private static void AutoLogin(string user)
        {
            UserAccountHelper.DefaultAccount.UserLogoutAsync();
            UserInfoConfig.Instance.token = "tok-" + user;
            UserInfoConfig.SaveConfig();
            lock (logins)
            {
                logins.Clear();
            }
            lock (vips)
            {
                vips.Clear();
            }
            AccountHelper.LoginRelated.AutoLogin();
            Stub.WaitFor(() => { lock (logins) { return logins.Contains(true); } }, "LoginStatusChanged(true) for " + user);
        }

        // The key (sign salt) and channel follow the platform, EasyPay is started, the handlers are attached.
        [Fact]
        public void Init_KeyAndChannelPerPlatform_StartsEasyPayWithHandlers()
        {
            try
            {
                Init(DataServicesPlatform.EvritraIntermodal);
                Assert.Equal("YOUR_EVRITRA_INTERMODAL_KEY", AccountConfig.Lantanex_AUTH_Salt);
                Assert.Equal("WLL", AccountConfig.Lantanex_ChannelName);
                Init(DataServicesPlatform.BaiduSEM);
                Assert.Equal("YOUR_PUT_KEY", AccountConfig.Lantanex_AUTH_Salt);
                Assert.Equal("BSEM", AccountConfig.Lantanex_ChannelName);
                Assert.Equal("com.example.pdf", AccountConfig.Lantanex_AUTH_PackageName);
                Assert.Equal(typeof(AccountHelper).Assembly.GetName().Version.ToString(), AccountConfig.Lantanex_AUTH_PackageVersionCode);
                Assert.Equal(DataServicesPlatform.BaiduSEM, UserAccountHelper.CurrentPlatform);

                lock (logins)
                {
                    logins.Clear();
                }
                UserAccountHelper.DefaultAccount.UserLogoutAsync();
                lock (logins)
                {
                    Assert.Contains(false, logins);
                }
            }
            finally
            {
                Init(DataServicesPlatform.OB);
            }
        }

        // Auto sign-in through the saved token; the plug-in's events, user and state follow EasyPay.
        // A free user is signed in but not a member, also for the tracker (it was fed "signed in").
        [Fact]
        public void AutoLogin_SignsInAndRaisesLoginAndVipStatus()
        {
            var user = "plug-free-" + Guid.NewGuid().ToString("N");
            AutoLogin(user);
            Assert.Equal(LoginStatus.Suc, AccountHelper.LoginRelated.LoginState);
            Assert.Equal(user, AccountHelper.LoginRelated.UserInfo.UserName);
            lock (vips)
            {
                Assert.Equal(new[] { false }, vips.Distinct());
            }
            Assert.False(TrackManager.Instance.IsVip);

            // On the vendor's platform the plug-in signs in through the vendor SDK (native stand-in);
            // the vendor cloud call is signed with the host's key (a test key here).
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            LyHelper.Key = Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(keys.GenerateKeyPair().Private).GetDerEncoded());
            Init(DataServicesPlatform.礼品中心);
            try
            {
                // The native stand-in is one library for the whole run: EasyPay's own (live) callbacks
                // go in first, so it never calls an earlier caller's collected one; an earlier LY
                // sign-out holds until the SDK's login window (LidLogin), which this opens as the
                // buy page's login button does. The plug-in's auto sign-in then finds that session.
                UserAccountHelper.DefaultAccount.LYAutoLoginAsync(false).Wait();
                lock (logins)
                {
                    logins.Clear();
                }
                AccountHelper.LoginRelated.AutoLogin();
                Stub.WaitFor(() => { lock (logins) { return logins.Contains(true); } }, "LoginStatusChanged(true) for the vendor's user");
                Assert.StartsWith("ly-", LyUserInfo.Instance.EvritraID);
                Assert.Equal(LoginStatus.Suc, AccountHelper.LoginRelated.LoginState);
            }
            finally
            {
                UserAccountHelper.DefaultAccount.UserLogoutAsync();
                LyUserInfo.Instance.Clear();
                Init(DataServicesPlatform.OB);
            }
        }

        // "about us" reaches the account's AboutUs event, which the host handles.
        [Fact]
        public void JumpToAboutUs_RaisesTheAccountsAboutUs()
        {
            int raised = 0;
            Action count = () => raised++;
            UserAccountHelper.DefaultAccount.AboutUs += count;
            try
            {
                AccountHelper.LoginRelated.JumpToAboutUs();
                Assert.Equal(1, raised);
            }
            finally
            {
                UserAccountHelper.DefaultAccount.AboutUs -= count;
            }
        }

        // The purchase page watches its order; once the user is paid (set in the stand-in),
        // it reports the order: EasyPayPlug reports it to NetPowAnalysis and NetPowAnalysisMain as its plan length and amount in cents,
        // raises VipStatusChanged(true), then shows the toast (needs WPF, so it throws here).
        [Fact]
        public void PurchasePage_PaidOrderReportedToBothAnalytics_VipStatusRaised()
        {
            var user = "plug-buyer-" + Guid.NewGuid().ToString("N");
            AutoLogin(user);
            var account = (BaseUserAccount)UserAccountHelper.DefaultAccount;
            Assert.True(account.GetAllPrivilegeItem().Result);
            account.SetWin32PayType(() => LoginType.Wechat);
            var order = account.Purchase(account.Privileges.Single(p => p.Key == "0408")).Result.PurchaseOrder;
            Assert.False(string.IsNullOrEmpty(order));
            lock (vips)
            {
                vips.Clear();
            }

            // The open page as OnWechat leaves it. Its ProcessResult starts the watch once the QR
            // image is drawn, which Mono's WindowsBase cannot do (Freezable.Freeze), so it is started here.
            var page = new PageThread();
            var vm = new UserBuyVipViewModel { PayChannel = "wechat", PurchaseOrder = order };
            account.IsHasShowVip = true;
            page.Post(_ => typeof(UserBuyVipViewModel).GetMethod("WatchPurchaseOrder", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(vm, new object[] { new PurchaseItem { StoreID = "0408" }, order }), null);
            // Nothing is reported while the order is unpaid (one look), and a purchase reported as
            // failed is no membership.
            Thread.Sleep(4000);
            account.NotifyPurchased(1990, "CNY", 1, "wechat", order + "-cancel", false);
            lock (vips)
            {
                Assert.Empty(vips);
            }

            Stub.Server.EasyPayPaidUsers.Add(user);
            Stub.WaitFor(() => { lock (vips) { return vips.Contains(true); } }, "VipStatusChanged(true)");
            account.IsHasShowVip = false;
            Stub.WaitFor(() => Stub.Server.AnalyticsSnapshot().Any(e => e.Contains(order + "\"") && e.Contains("\"purchase_length\": \"one_month\"") && e.Contains("\"purchase_amount\": 1990")), "NetPowAnalysis report");
            var reportMain = Stub.WaitFor(() => Stub.Event("Notification", "purchase_order", order), "NetPowAnalysisMain report");
            Assert.Equal(("one_month", 1990), ((string)reportMain["ep"]["purchase_length"], (int)reportMain["ep"]["purchase_amount"]));
        }

        /// <summary>
        /// The purchase page's UI thread: runs what is posted to it, one at a time. What that throws
        /// is dropped (the toast needs WPF); on WPF the dispatcher would show it.
        /// </summary>
        private class PageThread : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    lock (this)
                    {
                        SetSynchronizationContext(this);
                        try
                        {
                            d(state);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            SetSynchronizationContext(null);
                        }
                    }
                });
            }
        }
    }
}
