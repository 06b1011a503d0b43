using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using TorlaVex.Account;
using TorlaVex.Account.Model;
using TorlaVex.AccountPay;
using TorlaVex.AccountPay.Model;
using TorlaVex.Common.Enums;
using TorlaVex.Config;
using Xunit;

namespace Tests
{
    /// <summary>TorlaVex.AccountPay as the host calls it (AccountHelper, PayHelper), against stubs/Server.</summary>
    public class AccountPayTests : IDisposable
    {
        // Mono has no WPF; AccountHelper and AccountManager name WPF types (see stubs/WpfOnMono).
        static AccountPayTests() => WpfOnMono.StandIn.Install();

        private readonly string package = "tests.accountpay." + Guid.NewGuid().ToString("N");

        private string CacheDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create),
            "TorlaVexCacheData", package);

        /// <summary>
        /// Does the host's start: points TorlaVex.ServerCommunicate's addresses and NetPowAnalysisMain's receiver at the stub server, fills
        /// AccountConfig, sets the versions and reads both Instances. AccountHelper is a process-wide
        /// singleton that starts AccountManager once, so it is dropped first to start afresh here.
        /// </summary>
        private AccountHelper Start(DataServicesPlatform channel)
        {
            ServerCommunicateTests.Manager();
            NetPowAnalysisMain.Utils.PostClient.url = Stub.Url;
            NetPowAnalysisMain.NetPowAnalysisManager.Init("test.accountpay", "WMS", new Version(1, 0, 0));
            typeof(AccountHelper).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            AccountConfig.PackageName = package;
            AccountConfig.PackageChannel = channel;
            AccountHelper.InitVersion("1.0.0");
            PayHelper.InitVersion("1.0.0");
            var helper = AccountHelper.Instance;
            _ = PayHelper.Instance;
            return helper;
        }

        public void Dispose()
        {
            if (Directory.Exists(CacheDir))
            {
                Directory.Delete(CacheDir, true);
            }
        }

        // The start the host makes brings up AccountManager for the config's channel.
        [Fact]
        public void Start_InstanceStartsTheAccountManagerForTheChannel()
        {
            var helper = Start(DataServicesPlatform.putao);
            Assert.Same(AccountManager.Instance.CurrentAccount, helper.UserInfo);
            Assert.False(helper.IsLogin);
            Assert.True(helper.IsPutPlatform);
            Assert.False(helper.IsMicrosoft || helper.IsEvritraIntermodalPack || helper.Is360IntermodalPack);
        }

        // Auto sign-in from the cache, sign-in, refresh and sign-out, with their state and reports.
        [Fact]
        public void SignInRefreshAndSignOut_ChangeStateAndReport()
        {
            Directory.CreateDirectory(CacheDir);
            var cached = new AccountInfo { Id = "wx-007", UserName = "u-007", LoginType = AccountCategory.Wechat, CacheTime = DateTime.Now, Token = "cached" };
            File.WriteAllText(Path.Combine(CacheDir, "torlavex.dat"), Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(cached))));
            var helper = Start(DataServicesPlatform.putao);
            var changed = new List<string>();
            helper.PropertyChanged += (s, e) => { lock (changed) { changed.Add(e.PropertyName); } };
            var skip = Stub.Server.AnalyticsSnapshot().Count;

            helper.LoginByAuto();
            Assert.True(helper.IsLogin);
            Assert.Equal("wx-007", helper.UserInfo.Id);
            Assert.False(helper.IsVip);
            Assert.False(helper.IsForeverVip);
            Assert.Contains("IsVip", changed);
            Stub.WaitFor(() => Stub.Event("登录状态", "Location", "登录成功", skip), "登录成功");

            // The server now answers this user as paid (stand-in state set from test code only).
            var paidUser = "tv-WX-wx-007";
            lock (Stub.Server.TorlaVexPaidUsers)
            {
                Stub.Server.TorlaVexPaidUsers.Add(paidUser);
            }
            try
            {
                helper.RefreshAllVip();
                Stub.WaitFor(() => Stub.Event("按钮点击事件", "Location", "刷新账户信息", skip), "刷新账户信息");
                Stub.WaitFor(() => helper.IsVip, "paid user is VIP after refresh");
                Assert.True(helper.VipExpired > DateTime.Now);
                Assert.False(helper.IsForeverVip);
            }
            finally
            {
                lock (Stub.Server.TorlaVexPaidUsers)
                {
                    Stub.Server.TorlaVexPaidUsers.Remove(paidUser);
                }
            }

            helper.LoginOut();
            Assert.False(helper.IsLogin);
            Assert.Equal("0", helper.UserInfo.Id);
            Stub.WaitFor(() => Stub.Event("按钮点击事件", "Location", "退出登录", skip), "退出登录");

            // On the Microsoft Store channel Login() signs in the local Windows user.
            AccountConfig.PackageChannel = DataServicesPlatform.microsoft;
            helper.Login();
            Stub.WaitFor(() => helper.IsLogin, "signed in");
            Assert.Equal(Environment.UserName, helper.UserInfo.UserName);
            Assert.False(helper.IsVip);
            Stub.WaitFor(() => Stub.Event("登录状态", "Location", "点击登录", skip), "点击登录");
        }

        // The plan list the VIP screens show: each plan length TorlaVex.ServerCommunicate reads from the server reaches the
        // name PayHelper gives it and the per-day slogan of PurchaseItem.
        [Fact]
        public void PlanList_EachPlanGetsItsNameAndSlogan()
        {
            Start(DataServicesPlatform.putao);
            var plans = PayHelper.Instance.GetPrivileges().Result;

            Assert.Equal(new[] { "0610", "0611", "0612" }, plans.Select(p => p.FunctionId));
            Assert.Equal(new[] { "月度会员", "季度会员", "年度会员" }, plans.Select(PayHelper.SetVIPProductName));
            foreach (var plan in plans)
            {
                var item = new PurchaseItem { RealPrice = plan.OriginalPrice.ToString(), VIPType = plan.Category };
                Assert.StartsWith("低至", item.SloganText);
            }
        }
    }
}
