/*
 * 004 TorlaVex.Account as the host starts it: addresses pointed at the stand-in, AccountManager
 * initialised, then every job that needs no window (auto sign-in, device-id sign-in, Microsoft
 * Store sign-in, refresh, one trial use, sign-out). The web and QR sign-ins need a window.
 */
using System;
using TorlaVex.Account;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;

namespace Example
{
    static class TorlaVexAccount
    {
        public static void Run(string url)
        {
            // Mono has no WPF: AccountManager names a WPF window type (see stubs/WpfOnMono).
            WpfOnMono.StandIn.Install();
            Jobs(url);
        }

        private static void Jobs(string url)
        {
            ServerCommunicateManager.Release_Lantanex_GetUserInfo_URL = url + "/appPay/api/user/info/threePartiesLogin";
            ServerCommunicateManager.Release_Lantanex_ReduceUseCount_URL = url + "/appPay/api/user/info/reduceUseNumber";
            ServerCommunicateManager.EvritraIDUri = url + "/cloud-intermodal-core/api/v1/oauth/token";
            ServerCommunicateManager.WxOfficialAccountTicketUrl = url + "/account/api/wx/officialAccount/ticket";
            ServerCommunicateManager.WxOfficialAccountScanStatusUrl = url + "/account/api/wx/officialAccount/scanStatus";
            TorlaVex.Account.StaticConfig.StaticConfig.WeChatApi_Host = url;

            AccountManager.Initialize("2021000000000000", "example.torlavex", "example-salt", "1001", "2002", "example-key", "1.0.0");
            var manager = AccountManager.Instance;
            manager.LoginStatusChanged += (s, e) => Console.WriteLine("  login status: " + e.LoginStatus);
            manager.LoginUseNewWindow = true;
            manager.SetQrcodeWindowToDefault();

            Console.WriteLine("auto sign-in from the cache: " + manager.LoginByAuto());
            var deviceId = manager.GetDeviceId(AccountCategory.Evritra);
            Console.WriteLine("device id (Evritra SDK): " + deviceId);
            Console.WriteLine("device-id sign-in: " + manager.LoginByDeviceId(AccountCategory.Evritra).Result + Describe(manager));
            Console.WriteLine("one trial use: " + manager.ReduceFunctionUseNumber("0610", manager.CurrentAccount.Token).Result + Describe(manager));
            Console.WriteLine("refresh: " + manager.RefreshCurrentAccount().Result + Describe(manager));
            Console.WriteLine("Microsoft Store sign-in: " + manager.LoginByManual(AccountCategory.None).Result + Describe(manager));
            manager.Logout();
            Console.WriteLine("signed out:" + Describe(manager));
        }

        private static string Describe(AccountManager manager)
        {
            var account = manager.CurrentAccount;
            return $" [{manager.LoginStatus}] id={account.Id} user={account.UserName} vip={account.IsVip} expires={account.VipExpired:yyyy-MM-dd} functions={account.Functions?.Length ?? 0}";
        }
    }
}
