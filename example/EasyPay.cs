/*
 * 005 EasyPay as the host starts it: addresses to the stand-in, UserAccountHelper.Initialize, the
 * automatic sign-in, the price list, orders with their QR texts (never paid), the order history,
 * the coupons and sign-out. Signing in for the first time needs the login window (WPF), so the
 * example starts from a session a past sign-in left (the saved token of a stand-in user).
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using CommonLibrary.Enums;
using CouponsMg.Coupons;
using EasyPay;
using EasyPay.BrileZo;
using EasyPay.Config;
using EasyPay.Enums;
using EasyPay.Utils;

namespace Example
{
    static class EasyPay
    {
        public static void Run(string url)
        {
            // Mono has no WPF; the account names WPF types in its fields (see stubs/WpfOnMono).
            WpfOnMono.StandIn.Install();
            Jobs(url + "/easypay/");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Jobs(string url)
        {
            AccountConfig.PayServerUrl = url + "appPay/api/";
            AccountConfig.OncePriceServerUrl = url + "appPay/api/";
            AccountConfig.WeChatApiUrl = url;
            LyHelper.DomainUrl = url;
            GetPriceConfigHelper.PriceConfigUrl = url + "PdfScanner/PdfScanner-VipPrice.json";
            CouponsConfig.QiNiuYun_Coupon_Other = url + "coupons/PDFConvert-Coupon-Other.xml";
            CouponsConfig.QiNiuYun_Coupon_EvritraIntermodal = url + "coupons/PDFConvert-Coupon-EvritraIntermodal.xml";
            CouponsConfig.QiNiuYun_Coupon_EvritraIntermodal_V5_0 = url + "coupons/PDFConvert-Coupon-EvritraIntermodal_V5_0.xml";
            CouponsConfig.QiNiuYun_EnterpriseVip_Coupon = url + "coupons/PDFConvert-EnterpriseVip-Coupon_V5_0.xml";

            UserAccountHelper.Initialize("wx-app", "wx-secret", "ali-app", "com.example.pdf", "salt", "Tencent", "1.0.0",
                DateTime.Now.ToString(), DataServicesPlatform.Tencent);
            var account = (NationUserAccount)UserAccountHelper.DefaultAccount;
            Console.WriteLine("EasyPay: account " + account.AccountType + " on " + account.CurrentPlatform + ", countdown " + (UserAccountHelper.CouponCountDownTimer?.IsEnabled == true));

            UserInfoConfig.Instance.token = "tok-example-user";
            UserInfoConfig.SaveConfig();
            var signedIn = account.ThirdPartAutoLoginAsync(false).Result;
            Console.WriteLine("EasyPay: auto sign-in " + signedIn + " " + account.CurrentLoginStatus + ", user " + account.User?.UserName + ", VIP " + account.User?.IsVIP);

            Console.WriteLine("EasyPay: price list " + account.GetAllPrivilegeItem().Result + ": "
                + string.Join(", ", account.Privileges.Select(p => p.Key + " " + p.Title + " " + p.Price)));
            UserAccountHelper.GetDaysOncePrice();
            for (var i = 0; i < 100 && UserAccountHelper.OnceDaysPrices == null; i++)
                Thread.Sleep(50);
            Console.WriteLine("EasyPay: once price " + string.Join(", ", (UserAccountHelper.OnceDaysPrices ?? new global::EasyPay.Model.PrivilegeItem[0]).Select(p => p.Key + " " + p.Price)));

            if (signedIn)
            {
                var year = account.Privileges.First(p => p.VIPType == 12);
                account.SetWin32PayType(() => LoginType.Wechat);
                var wx = account.Purchase(year).Result;
                Console.WriteLine("EasyPay: WeChat order " + wx.IsSuccess + " " + wx.PurchaseOrder + " QR " + wx.SuccessMessage + " amount " + wx.PayAmount);
                account.SetWin32PayType(() => LoginType.ALI);
                var ali = account.Purchase(year).Result;
                Console.WriteLine("EasyPay: Alipay order " + ali.IsSuccess + " " + ali.PurchaseOrder + " QR " + ali.SuccessMessage);
                Console.WriteLine("EasyPay: pay-per-use QR " + account.GetProudctFunctionCode(year, LoginType.Wechat));
                var (found, orders) = account.GetHistoricalOrders().Result;
                Console.WriteLine("EasyPay: orders " + found + ": " + string.Join(", ", (orders ?? new System.Collections.Generic.List<global::EasyPay.JsonModel.OrderModel>()).Select(o => o.orderNo + " " + o.state)));
                Console.WriteLine("EasyPay: still VIP after ordering? " + (account.GetUserInfo().Result && account.User.IsVIP));
            }

            var coupons = CouponsConfig.GetInstance();
            foreach (var item in account.Privileges)
                Console.WriteLine("EasyPay: coupons for " + item.Key + ": " + string.Join(", ", coupons.GetCoupons(item.DigitalPrice, item.VIPType, item.Key).Select(c => c.CouponsTitle)));

            Console.WriteLine("EasyPay: sign-out " + account.UserLogoutAsync() + " " + account.CurrentLoginStatus + ", saved token '" + UserInfoConfig.Instance.token + "'");

            // A host of the LY channel (礼品中心) signs in through the vendor SDK (the native stand-in)
            // with its merchant key (here a fresh one) and orders through the vendor's trade address.
            var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
            LyHelper.Key = Convert.ToBase64String(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(keys.GenerateKeyPair().Private).GetDerEncoded());
            UserAccountHelper.Initialize("wx-app", "wx-secret", "ali-app", "com.example.pdf", "salt", "礼品中心", "1.0.0",
                DateTime.Now.ToString(), DataServicesPlatform.礼品中心);
            var lySignedIn = account.LYAutoLoginAsync(true, true).Result;
            Console.WriteLine("EasyPay: LY auto sign-in " + lySignedIn + " " + account.CurrentLoginStatus + ", LY id " + LyUserInfo.Instance.EvritraID);
            if (lySignedIn)
            {
                var ly = account.Purchase(account.Privileges.First(p => p.VIPType == 13)).Result;
                Console.WriteLine("EasyPay: LY order " + ly.IsSuccess + " " + ly.PurchaseOrder + " QR " + ly.SuccessMessage);
            }
            Console.WriteLine("EasyPay: LY sign-out " + account.UserLogoutAsync() + ", LY id '" + LyUserInfo.Instance.EvritraID + "'");
        }
    }
}
