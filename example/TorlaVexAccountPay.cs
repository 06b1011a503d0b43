/*
 * 007 TorlaVex.AccountPay as the host starts it: AccountConfig filled, 003's and 006's addresses
 * pointed at the stand-in, both versions set, then AccountHelper.Instance and PayHelper.Instance
 * read (they start AccountManager and PaymentManager); then the jobs that need no window: auto
 * sign-in, the account state the host reads, the plan list with the names the VIP screens show,
 * sign-in (Microsoft Store channel: the local user), refresh and sign-out. The VIP screens, the
 * user-info popup, the VIP-limit prompt and the exit offer need a window.
 */
using NetPowAnalysisMain;
using System;
using System.Threading;
using TorlaVex.AccountPay;
using TorlaVex.Common.Enums;
using TorlaVex.Config;
using TorlaVex.ServerCommunicate;

namespace Example
{
    static class TorlaVexAccountPay
    {
        public static void Run(string url)
        {
            // Mono has no WPF: AccountHelper and AccountManager name WPF types (see stubs/WpfOnMono).
            WpfOnMono.StandIn.Install();
            Jobs(url);
        }

        private static void Jobs(string url)
        {
            AccountConfig.AliAppId = "2021000000000000";
            AccountConfig.PackageName = "example.torlavex.accountpay";
            AccountConfig.AuthKey = "example-salt";
            AccountConfig.EvritraMchId = "1001";
            AccountConfig.EvritraAppId = "2002";
            AccountConfig.PackageChannel = DataServicesPlatform.putao;
            AccountConfig.AppName = "Example";
            ServerCommunicateManager.Release_Lantanex_GetUserInfo_URL = url + "/appPay/api/user/info/threePartiesLogin";
            ServerCommunicateManager.Release_Lantanex_GetPrice_URL = url + "/appPay/api/pay/price/getPrice";
            NetPowAnalysisMain.Utils.PostClient.url = url;
            NetPowAnalysisManager.Init(AccountConfig.PackageName, AccountConfig.PackageChannel.ToString(), new Version(1, 0, 0));

            AccountHelper.InitVersion("1.0.0");
            PayHelper.InitVersion("1.0.0");
            var account = AccountHelper.Instance;
            var pay = PayHelper.Instance;
            account.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(AccountHelper.IsLogin)) Console.WriteLine("  AccountHelper.IsLogin changed: " + account.IsLogin); };

            account.LoginByAuto();
            Console.WriteLine("auto sign-in from the cache:" + Describe(account));

            foreach (var plan in pay.GetPrivileges().Result)
                Console.WriteLine($"plan {plan.FunctionId}: {PayHelper.SetVIPProductName(plan)} ({plan.Category}) {plan.OriginalPrice} {plan.Unit}");

            AccountConfig.PackageChannel = DataServicesPlatform.microsoft;
            account.Login().Wait();
            Console.WriteLine("sign-in on the Microsoft Store channel:" + Describe(account));
            account.RefreshAllVip();
            Thread.Sleep(1500);
            Console.WriteLine("refresh:" + Describe(account));
            account.LoginOut();
            Console.WriteLine("signed out:" + Describe(account));
            AccountConfig.PackageChannel = DataServicesPlatform.putao;

            // 006 uploads the reports from a background thread: give it time before the program ends.
            Thread.Sleep(3000);
        }

        private static string Describe(AccountHelper account)
        {
            return $" login={account.IsLogin} id={account.UserInfo.Id} user={account.UserInfo.UserName} vip={account.IsVip} forever={account.IsForeverVip} expires={account.VipExpired:yyyy-MM-dd}"
                + $" channel: putao={account.IsPutPlatform} microsoft={account.IsMicrosoft} evritra={account.IsEvritraIntermodalPack} 360={account.Is360IntermodalPack}";
        }
    }
}
