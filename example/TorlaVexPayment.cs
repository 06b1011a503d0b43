/*
 * The TorlaVex payment layer as the host starts it: AccountConfig filled, 003's addresses and 006's
 * upload address pointed at the stand-in, 006 started, PaymentManager initialised as PayHelper
 * does; then the jobs that need no window: the plan list, WeChat/Alipay/vendor QR orders (polled:
 * unpaid), the 360 order (stand-in SDK), the vendor pay window (native stand-in: not paid), the
 * Store purchase (stand-in: not made), the analytics events and the language texts. The purchase
 * screens themselves (007) need a window.
 */
using CamoryUI;
using NetPowAnalysisMain;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using SDK360Pay;
using SDK360Pay.Models;
using System;
using TorlaVex.AnalysisReport;
using TorlaVex.AnalysisReport.Sem;
using TorlaVex.Common.Enums;
using TorlaVex.Config;
using TorlaVex.Payment;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;
using TorlaVex.Tool.Enums;

namespace Example
{
    static class TorlaVexPayment
    {
        public static void Run(string url)
        {
            // The host's settings. The vendor key is a throwaway RSA key standing in for the real one.
            var gen = new RsaKeyPairGenerator();
            gen.Init(new RsaKeyGenerationParameters(Org.BouncyCastle.Math.BigInteger.ValueOf(65537), new SecureRandom(), 1024, 25));
            AccountConfig.EvritraPrivateKey = Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(gen.GenerateKeyPair().Private).GetDerEncoded());
            AccountConfig.AliAppId = "2021000000000000";
            AccountConfig.PackageName = "example.torlavex";
            AccountConfig.AuthKey = "example-salt";
            AccountConfig.EvritraMchId = "1001";
            AccountConfig.EvritraAppId = "2002";
            AccountConfig.PackageChannel = DataServicesPlatform.putao;
            AccountConfig.AppName = "Example";
            AccountConfig.IsActive = true;
            AccountConfig.FirstInstallDateTime = DateTime.Now.AddDays(-30);
            AccountConfig.UpdateDateTime = DateTime.Now;

            ServerCommunicateManager.Release_Lantanex_GetPrice_URL = url + "/appPay/api/pay/price/getPrice";
            ServerCommunicateManager.Release_Lantanex_GetWeChatPayLink_URL = url + "/appPay/api/weixin/order/getQrCode";
            ServerCommunicateManager.Release_Lantanex_GetALIPayddLink_URL = url + "/appPay/api/alipay/order/getQrCode";
            ServerCommunicateManager.Release_Lantanex_GetWeChatPassCheck_URL = url + "/appPay/api/weixin/common/getPassCheck";
            ServerCommunicateManager.Release_Lantanex_GetAlipayPassCheck_URL = url + "/appPay/api/alipay/common/getPassCheck";
            ServerCommunicateManager.Release_CreatePaymentUrl = url + "/appPay/api/evritra/order/trade";
            ServerCommunicateManager.Release_CreatePaymentUrl2 = url + "/appPay/api/evritra/order/uploadOrder";
            ServerCommunicateManager.Release_PayCallbackUrl2 = url + "/appPay/api/evritra/order/payCallback";
            ServerCommunicateManager.Release_Lantanex_UploadOrder_Url = url + "/appPay/api/joint360/order/uploadOrder";
            QRcodeModel.WCQueryTradeUrl = url + "/pay/orderquery";
            QRcodeModel.AliQueryTradeUrl = url + "/gateway.do?";
            QRcodeModel.EvritraQueryTradeUrl = url + "/cloud-intermodal-core/api/v1/pay/query/trade";
            NetPowAnalysisMain.Utils.PostClient.url = url;
            NetPowAnalysisManager.Init(AccountConfig.PackageName, AccountConfig.PackageChannel.ToString(), new Version(1, 0, 0));

            PaymentManager.Initialize(AccountConfig.AliAppId, AccountConfig.PackageName, AccountConfig.AuthKey,
                AccountConfig.EvritraMchId, AccountConfig.EvritraAppId, AccountConfig.EvritraPrivateKey, "1.0.0");
            var pm = PaymentManager.Instance;

            var plans = pm.GetPrivileges(new[] { "0610", "0611", "0612" }).Result;
            foreach (var plan in plans)
                Console.WriteLine($"plan {plan.FunctionId}: {plan.Category} {plan.Description} {plan.FormatterPrice} (discount price {plan.DiscountPrice})");

            AnalysisReportHelper.Report_OpenVipPage("example");
            var item = plans[0];
            foreach (var category in new[] { AccountCategory.WeChat, AccountCategory.AliPay, AccountCategory.Evritra })
            {
                var qr = pm.BuyPrivileges(item, "tv-example", "token-tv-example", category, AccountConfig.PackageChannel,
                    AccountConfig.FirstInstallDateTime, AccountConfig.UpdateDateTime).Result;
                qr.UpdateStatusAsync().Wait();
                Console.WriteLine($"{category} QR order {qr.TradeNo}: {qr.QRcode} price {qr.Price} -> {qr.TradeStatus}");
            }

            var orderId = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "1000";
            var desc = AccountConfig.AppName + "-" + item.Description + "-" + DataServicesPlatform.LightningPlay.GetPaymentSuffix();
            Console.WriteLine("360 order recorded: " + pm.UploadOrder("tv-example", orderId, item.OriginalPrice * 100, "1", desc, DateTime.Now, DateTime.Now));
            Sdk360PayHelper.Init(new Sdk360Env { AppId = "YOUR_360_APP_ID", Qid = 0 });
            var order360 = Sdk360PayHelper.CreateQrcodeOrder(new Sdk360OrderRequest { OrderId = orderId, Amount = (uint)Math.Round(item.OriginalPrice * 100), UserId = "tv-example", ProductId = item.FunctionId, ProductDescription = desc });
            Console.WriteLine("360 QR: " + order360.QrCode);

            pm.PopUpLyPay(IntPtr.Zero, item, "ev-example", "brilezo-local-user-token", DataServicesPlatform.Evritra, DateTime.Now, DateTime.Now,
                (paid, orderNo, privilege) => Console.WriteLine($"vendor pay window: paid={paid} order={orderNo} plan={privilege.FunctionId}"));
            pm.PopUpLyPayNoAccountSigning(IntPtr.Zero, item, "ev-example", "", DataServicesPlatform.Evritra, DateTime.Now, DateTime.Now,
                (paid, orderNo, privilege) => Console.WriteLine($"vendor pay window (no account signing): paid={paid} order={orderNo}"));
            Console.WriteLine("Microsoft Store purchase: " + pm.BuyPrivileges(item).Result);

            AnalysisReportHelper.Report_ClickLogin();
            AnalysisReportHelper.Report_LoginState();
            AnalysisReportHelper.Report_CustomEvent("弹出Vip限制窗", AnalysisReportHelper.AddKeyValue("Location", "example"));
            AnalysisReportHelper.Report_VipBuy(item.Category, (int)(item.DiscountPrice * 100), item.Unit, AccountConfig.PackageChannel.ToString(), "example-order", false);
            SEMDataReport.SendDownloaderMsg(SemConvertType.BuyVip, false, "example-order");
            // 006 uploads from a background thread: give it time before the program ends.
            System.Threading.Thread.Sleep(5000);
            Console.WriteLine("analytics events sent (see the stub server's output)");

            foreach (var key in new[] { "FreeTimeEx", "NeedVip", "Nopackageavailable", "NoExpiration", "Membersand", "dayswillitexpire", "ClicktoactivateVIP", "PermanentMember", "RenewalOfMembership", "ActivateMembership" })
                Console.WriteLine($"text {key}: {CUI.GetLang(key)}");
        }
    }
}
