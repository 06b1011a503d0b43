/*
 * 003 TorlaVex.ServerCommunicate as the host starts it: every address it names pointed at the stub
 * server, the manager built with the app's seven values, then each job that needs no window.
 */
using System;
using System.Linq;
using System.Reflection;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Pkcs;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;

namespace Example
{
    static class TorlaVexServer
    {
        /// <summary>Points every https address of 003 (release and debug hosts, vendor, WeChat, Alipay) at url.</summary>
        public static void PointAddresses(string url)
        {
            foreach (var type in new[] { typeof(ServerCommunicateManager), typeof(QRcodeModel) })
                foreach (var m in type.GetMembers(BindingFlags.Public | BindingFlags.Static))
                {
                    var f = m as FieldInfo; var p = m as PropertyInfo;
                    var value = (f?.GetValue(null) ?? (p != null && p.CanWrite ? p.GetValue(null) : null)) as string;
                    if (value == null || !value.StartsWith("https://")) continue;
                    var local = url + value.Substring(value.IndexOf('/', 8));
                    if (f != null) f.SetValue(null, local); else p.SetValue(null, local);
                }
        }

        public static void Run(string url)
        {
            Console.WriteLine("== TorlaVex.ServerCommunicate (003)");
            PointAddresses(url);
            // The app's vendor private key (PKCS#8, base64); a fresh one here.
            var gen = new RsaKeyPairGenerator();
            gen.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
            var privateKey = Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(gen.GenerateKeyPair().Private).GetDerEncoded());
            var scm = new ServerCommunicateManager("ali-app-id", "com.torlavex.example", "example-salt", "1001", "2002", privateKey, "1.0.0");
            scm.SetPublishStatus(true);

            var wx = scm.GetTorlavexAccountById("wx-openid-1", AccountCategory.WeChat);
            Console.WriteLine($"WeChat account: id={wx?.Id} vip={wx?.IsVip} token={wx?.Token}");
            Console.WriteLine($"Alipay account: id={scm.GetTorlavexAccountById("ali-user-1", AccountCategory.ALI)?.Id}");
            Console.WriteLine($"device account: id={scm.GetTorlavexAccountByDeviceId("device-1")?.Id}");
            Console.WriteLine($"vendor account by id: id={scm.GetEvritraAccountById("evritra-1")?.Id}");
            var ev = scm.GetEvritraAccountByToken("brilezo-local-user-token");
            Console.WriteLine($"vendor token login: evritraId={scm.EvritraID} id={ev?.Id}");

            var used = scm.ReduceUseCount("fn-example", wx?.Token);
            Console.WriteLine($"use one: uses left={used?.Functions?.FirstOrDefault(f => f.FunctionId == "fn-example")?.UseNumber}");

            var prices = scm.GetPrivileges("vip-month", "vip-quarter", "vip-year", "vip-forever") ?? new PrivilegeModel[0];
            foreach (var p in prices)
                Console.WriteLine($"price: {p.FunctionId} {p.Category} {p.FormatterPrice} -> {p.FormatterDiscountPrice}");

            var wxQr = scm.PurchaseTorlavexAccount(wx?.Id, 19.9, "VIP month", 1, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), AccountCategory.WeChat);
            wxQr?.UpdateStatusAsync().Wait();
            Console.WriteLine($"WeChat QR: {wxQr?.QRcode} trade={wxQr?.TradeNo} price={wxQr?.Price} status={wxQr?.TradeStatus}");
            var aliQr = scm.PurchaseTimeTorlavexAccount("fn-example", wx?.Id, 9.9, "10 uses", 0, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), AccountCategory.ALI);
            aliQr?.UpdateStatusAsync().Wait();
            Console.WriteLine($"Alipay QR: {aliQr?.QRcode} trade={aliQr?.TradeNo} status={aliQr?.TradeStatus}");

            var link = scm.PurchaseEvritraAccount(ev?.LoginId, ev?.Token, "vip-month", 19.9, "19.9", "VIP month", 1, DateTime.Now.ToString("yyyy-MM-dd"));
            link?.UpdateStatusAsync().Wait();
            Console.WriteLine($"vendor purchase link: {link?.QRcode} status={link?.TradeStatus}");

            Console.WriteLine($"360 order registered: {scm.UploadOrder(wx?.Id, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "1234", 1990, "1", "VIP month", DateTime.Now, DateTime.Now)}");

            var oa = scm.GetWxOfficialAccountQrcode();
            Console.WriteLine($"official-account QR: {oa?.Qrcode} state={(oa == null ? null : scm.GetWxOfficialAccountQrcodeState(oa.SignData)?.State.ToString())}");

            Console.WriteLine($"OSS secret: {ServerCommunicateManager.GetOssAccessSecretKey("oss-example", "com.torlavex.example", "example-salt")}");
            Console.WriteLine($"vendor VIP sync needed: {ServerCommunicateManager.EvritraVipSyncCondition("com.torlavex.example", ev?.Token)}, synced: {ServerCommunicateManager.EvritraVipSync("com.torlavex.example", ev?.Token, scm.EvritraID)}");
        }
    }
}
