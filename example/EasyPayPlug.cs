/*
 * 002 EasyPayPlug as the host starts it: AccountHelper.Init for a platform (after 005's addresses
 * and 001/006 are set up), then the jobs that need no window: auto sign-in
 * (LoginStatusChanged / VipStatusChanged), the user and state, and "about us". The login, purchase
 * and VIP-info views and the success toast need a window.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using CommonLibrary.Enums;
using EasyPay;
using EasyPay.Config;
using EasyPayPlug;

namespace Example
{
    static class EasyPayPlug
    {
        public static void Run(string url)
        {
            // Mono has no WPF: 005's account names WPF window types (see stubs/WpfOnMono).
            WpfOnMono.StandIn.Install();
            Jobs();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Jobs()
        {
            // 005's addresses point at the stand-in and 001/006 are started already (EasyPay.Run and
            // Analytics.Run, before this in Program.Main).
            AccountHelper.LoginStatusChanged += v => Console.WriteLine("002 LoginStatusChanged: " + v);
            AccountHelper.VipStatusChanged += v => Console.WriteLine("002 VipStatusChanged: " + v);
            AccountHelper.Init("com.example.pdf", DataServicesPlatform.OB, DateTime.Now.ToString());
            Console.WriteLine("002 Init: channel " + AccountConfig.Lantanex_ChannelName + ", version " + AccountConfig.Lantanex_AUTH_PackageVersionCode);

            // A past session's token, as the host's last run would have left it.
            UserInfoConfig.Instance.token = "tok-example-user";
            UserInfoConfig.SaveConfig();
            var signedIn = new ManualResetEventSlim();
            AccountHelper.LoginStatusChanged += v => { if (v) signedIn.Set(); };
            AccountHelper.LoginRelated.AutoLogin();
            signedIn.Wait(TimeSpan.FromSeconds(15));
            var user = AccountHelper.LoginRelated.UserInfo;
            Console.WriteLine("002 AutoLogin: " + AccountHelper.LoginRelated.LoginState + ", user " + user?.UserName + ", VIP " + user?.IsVIP);

            UserAccountHelper.DefaultAccount.AboutUs += () => Console.WriteLine("002 JumpToAboutUs: AboutUs raised");
            AccountHelper.LoginRelated.JumpToAboutUs();
        }
    }
}
