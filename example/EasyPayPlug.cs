/*
 * 002 EasyPayPlug as the host starts it: 005's addresses pointed at the stand-in, 001 and 006
 * started, AccountHelper.Init for a platform, then the jobs that need no window: auto sign-in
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
            Jobs(url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Jobs(string url)
        {
            var easyPay = url + "/easypay/";
            AccountConfig.PayServerUrl = easyPay + "appPay/api/";
            AccountConfig.OncePriceServerUrl = easyPay + "appPay/api/";
            AccountConfig.WeChatApiUrl = easyPay;
            global::EasyPay.BrileZo.LyHelper.DomainUrl = easyPay;
            global::EasyPay.Utils.GetPriceConfigHelper.PriceConfigUrl = easyPay + "PdfScanner/PdfScanner-VipPrice.json";
            CouponsMg.Coupons.CouponsConfig.QiNiuYun_Coupon_Other = easyPay + "coupons/PDFConvert-Coupon-Other.xml";
            CouponsMg.Coupons.CouponsConfig.QiNiuYun_Coupon_EvritraIntermodal = easyPay + "coupons/PDFConvert-Coupon-EvritraIntermodal.xml";
            CouponsMg.Coupons.CouponsConfig.QiNiuYun_Coupon_EvritraIntermodal_V5_0 = easyPay + "coupons/PDFConvert-Coupon-EvritraIntermodal_V5_0.xml";
            CouponsMg.Coupons.CouponsConfig.QiNiuYun_EnterpriseVip_Coupon = easyPay + "coupons/PDFConvert-EnterpriseVip-Coupon_V5_0.xml";
            NetPowAnalysis.PostClient.WMAPI = url + "/api/log/gzip/receive";
            NetPowAnalysisMain.Utils.PostClient.url = url;
            NetPowAnalysis.TrackManager.Instance.Init("com.example.pdf", DataServicesPlatform.OB, new Version(1, 0, 0));
            NetPowAnalysisMain.NetPowAnalysisManager.Init("com.example.pdf", "WO", new Version(1, 0, 0));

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
