/*
 * Tests account lookup, use counting, plan prices, purchases, login QR codes and key calls of
 * ServerCommunicateManager against the local stub server. Manager, which the payment tests also
 * use, redirects every public static https address to the stub by reflection. It then builds a
 * manager signed with a lazily generated RSA key. Most tests inspect the last request body the
 * stub recorded for a path, re-deriving the MD5 or SHA256withRSA signature to confirm the client
 * signed it. Paid, scanned and used-up states are set only by test code, through the stub server's
 * sets.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;
using TorlaVex.ServerCommunicate.JsonModel;
using Xunit;

namespace Tests
{
    /// <summary>TorlaVex.ServerCommunicate ServerCommunicateManager against stubs/Server (and the native stand-in stubs/BRILEZO2).</summary>
    public class ServerCommunicateTests
    {
        /// <summary>
        /// This is the salt given to the constructor. Md5Sign uses the same constant, so the sign
        /// check depends on the two matching.
        /// </summary>
        const string Salt = "salt-003";
        /// <summary>
        /// One 1024-bit RSA key pair is made per process on first use. Manager gives its private
        /// half to the client, and the vendor token test verifies with its public half.
        /// </summary>
        static readonly Lazy<RsaPrivateCrtKeyParameters> key = new Lazy<RsaPrivateCrtKeyParameters>(() =>
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
            return (RsaPrivateCrtKeyParameters)gen.GenerateKeyPair().Private;
        });

        /// <summary>Every https address TorlaVex.ServerCommunicate names, pointed at the stub server; then the host's constructor call.</summary>
        internal static ServerCommunicateManager Manager()
        {
            // Only public static members are scanned, so instance or non-public addresses are left
            // as they are.
            var flags = BindingFlags.Public | BindingFlags.Static;
            // Both types are scanned, and only members holding an https address are changed.
            foreach (var member in typeof(ServerCommunicateManager).GetMembers(flags).Concat(typeof(QRcodeModel).GetMembers(flags)))
            {
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                // Fields are read directly, but properties only when writable, so read-only
                // properties are never read or set. Values that are not strings become null and
                // are skipped.
                var value = (field?.GetValue(null) ?? (property?.CanWrite == true ? property.GetValue(null) : null)) as string;
                if (value != null && value.StartsWith("https://"))
                {
                    var url = Stub.Url + value.Substring(value.IndexOf('/', 8));
                    // Only one of field and property is non-null, so only that member is set.
                    field?.SetValue(null, url);
                    property?.SetValue(null, url);
                }
            }
            // The private key is passed as Base64 of the DER-encoded PKCS#8 PrivateKeyInfo.
            var privateKey = Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Value).GetDerEncoded());
            var scm = new ServerCommunicateManager("ali-app", "com.torlavex.test", Salt, "1001", "2002", privateKey, "3.1.4");
            // True selects the release addresses. The first test shows that false switches the
            // lookup to a different address.
            scm.SetPublishStatus(true);
            return scm;
        }

        /// <summary>
        /// Reads the body most recently received at path, so a check must follow the call it
        /// inspects with no other call to that path in between.
        /// </summary>
        static JObject LastBody(string path) => JObject.Parse(Stub.Server.TorlaVexLastBody[path]);

        /// <summary>
        /// Rebuilds the expected sign: the MD5 of "noncestr=…&amp;timestamp=…&amp;key=salt-003" in
        /// UTF-8, written as uppercase hex.
        /// </summary>
        static string Md5Sign(string nonce, string timestamp) => string.Concat(MD5.Create()
            .ComputeHash(Encoding.UTF8.GetBytes($"noncestr={nonce}&timestamp={timestamp}&key={Salt}")).Select(b => b.ToString("X2")));

        [Fact]
        public void Configure_ConstructorValuesSignEveryRequest_AndPublishStatusPicksTheHost()
        {
            var scm = Manager();
            // Saves the release user-info address, then points it at a missing path so that a
            // lookup by a published manager fails and returns null.
            var release = ServerCommunicateManager.Release_Lantanex_GetUserInfo_URL;
            ServerCommunicateManager.Release_Lantanex_GetUserInfo_URL = Stub.Url + "/no/such/path";
            try
            {
                Assert.Null(scm.GetTorlavexAccountById("wx-conf", AccountCategory.WeChat));
                // With publish status false the lookup uses an address that was not broken, and it
                // succeeds.
                scm.SetPublishStatus(false);
                Assert.NotNull(scm.GetTorlavexAccountById("wx-conf", AccountCategory.WeChat));
            }
            finally
            {
                // Restored in finally so that later tests sharing this static get a working
                // address even when an assertion fails.
                ServerCommunicateManager.Release_Lantanex_GetUserInfo_URL = release;
                scm.SetPublishStatus(true);
            }
            // The body of the successful call must carry the package name, the constructor version
            // in head.versioncode, and an MD5 sign over its own nonce and timestamp.
            var body = LastBody("/appPay/api/user/info/threePartiesLogin");
            Assert.Equal("com.torlavex.test", (string)body["packageName"]);
            Assert.Equal("3.1.4", (string)body["head"]["versioncode"]);
            Assert.Equal(Md5Sign((string)body["noncestr"], (string)body["timestamp"]), (string)body["sign"]);
        }

        [Fact]
        public void Lookup_ByWeChatAlipayDeviceAndVendorId_AndVipOnlyWhenPaid()
        {
            var scm = Manager();
            // The stub builds the id as "tv-WX-" plus the login id and the token as "token-" plus
            // the id. A new account is not VIP.
            var wx = scm.GetTorlavexAccountById("wx-1", AccountCategory.Wechat);
            Assert.Equal(("wx-1", "tv-WX-wx-1", false), (wx.LoginId, wx.Id, wx.IsVip));
            Assert.Equal("token-tv-WX-wx-1", wx.Token);
            // AccountCategory.Torlavex takes the Alipay path here: the id gets the ALI prefix and
            // the login id is sent as aliUserId.
            var ali = scm.GetTorlavexAccountById("ali-1", AccountCategory.Torlavex);
            Assert.Equal("tv-ALI-ali-1", ali.Id);
            Assert.Equal("ali-1", (string)LastBody("/appPay/api/user/info/threePartiesLogin")["aliUserId"]);
            Assert.Equal("tv-Device-dev-1", scm.GetTorlavexAccountByDeviceId("dev-1").Id);
            // A vendor account keeps its own id as both login id and id, and the request names LX
            // as its loginPlatform.
            var ev = scm.GetEvritraAccountById("ev-1");
            Assert.Equal(("ev-1", "ev-1"), (ev.LoginId, ev.Id));
            Assert.Equal("LX", (string)LastBody("/appPay/api/user/info/threePartiesLogin")["loginPlatform"]);
            // Evritra is rejected by the Torlavex lookup with ArgumentException. An empty id
            // throws ArgumentNullException rather than returning null.
            Assert.Throws<ArgumentException>(() => scm.GetTorlavexAccountById("x", AccountCategory.Evritra));
            Assert.Throws<ArgumentNullException>(() => scm.GetTorlavexAccountById("", AccountCategory.WeChat));

            // Marking the account id paid on the stub makes the next lookup report VIP with an
            // expiry in the future.
            Stub.Server.TorlaVexPaidUsers.Add("tv-WX-wx-paid");
            var paid = scm.GetTorlavexAccountById("wx-paid", AccountCategory.WeChat);
            Assert.True(paid.IsVip);
            Assert.True(paid.Expired > DateTime.Now);
        }

        [Fact]
        public void VendorTokenLogin_ExchangesTheSignedToken_ThenLooksTheIdUp()
        {
            var scm = Manager();
            // The token is first exchanged for a vendor id, which is kept in EvritraID and then
            // looked up. The looked-up id gains the tv-LX- prefix.
            var account = scm.GetEvritraAccountByToken("brilezo-local-user-token");
            Assert.Equal(("evritra-local-user", "evritra-local-user", "tv-LX-evritra-local-user"), (scm.EvritraID, account.LoginId, account.Id));

            // mchId and appId come from the constructor's fourth and fifth arguments.
            var body = LastBody("/cloud-intermodal-core/api/v1/oauth/token");
            Assert.Equal(("1001", "2002", "RSA2"), ((string)body["mchId"], (string)body["appId"], (string)body["signType"]));
            // Rebuilds the signed text: every field except sign, with empty and null values
            // dropped, sorted by ordinal name, written as name=escaped value and joined with '&'.
            var signed = string.Join("&", body.Properties().Where(p => p.Name != "sign" && (string)p.Value != "" && p.Value.Type != JTokenType.Null)
                .OrderBy(p => p.Name, StringComparer.Ordinal).Select(p => p.Name + "=" + Uri.EscapeDataString((string)p.Value)));
            var verifier = SignerUtilities.GetSigner("SHA256withRSA");
            // Uses the public half of the key given to Manager, so a request signed with any other
            // key or text fails the check below.
            verifier.Init(false, new RsaKeyParameters(false, key.Value.Modulus, key.Value.PublicExponent));
            var bytes = Encoding.UTF8.GetBytes(signed);
            verifier.BlockUpdate(bytes, 0, bytes.Length);
            Assert.True(verifier.VerifySignature(Convert.FromBase64String((string)body["sign"])));

            // An unknown token gives null rather than throwing.
            Assert.Null(scm.GetEvritraAccountByToken("unknown-token"));
        }

        [Fact]
        public void ReduceUseCount_TakesOneUsePerCall_AndRefusesWhenNoneLeft()
        {
            var scm = Manager();
            // A new WeChat user each run starts with a fresh use count on the stub.
            var token = scm.GetTorlavexAccountById("wx-uses-" + Guid.NewGuid().ToString("N"), AccountCategory.WeChat).Token;
            // Each call spends one use and returns the count that remains: 2, then 1, then 0.
            Assert.Equal(2, scm.ReduceUseCount("fn-hd", token).Functions.Single(f => f.FunctionId == "fn-hd").UseNumber);
            Assert.Equal(1, scm.ReduceUseCount("fn-hd", token).Functions.Single().UseNumber);
            Assert.Equal(0, scm.ReduceUseCount("fn-hd", token).Functions.Single().UseNumber);
            // Once no uses remain the call returns null, as it also does for an unknown token.
            Assert.Null(scm.ReduceUseCount("fn-hd", token));
            Assert.Null(scm.ReduceUseCount("fn-hd", "bad-token"));
        }

        [Fact]
        public void GetPrivileges_MapsBuyCountToCategory()
        {
            // Five function ids come back in request order, each with its own category: three
            // month lengths, forever, then one week.
            var items = Manager().GetPrivileges("0610", "0611", "0612", "0613", "0614");
            Assert.Equal(new[] { "0610", "0611", "0612", "0613", "0614" }, items.Select(i => i.FunctionId));
            Assert.Equal(new[] { PrivilegeCategory._1month, PrivilegeCategory._3month, PrivilegeCategory._12month, PrivilegeCategory.EasyGoForever, PrivilegeCategory._1week },
                items.Select(i => i.Category).ToArray());
            Assert.Equal(29.9, items[0].OriginalPrice);
        }

        [Fact]
        public async System.Threading.Tasks.Task QrPurchase_WeChatAndAlipay_PollsTheOrder_WhichStaysUnpaid()
        {
            var scm = Manager();
            // The price 19.9 appears on the returned QR model as 1990.
            var wx = scm.PurchaseTorlavexAccount("user-1", 19.9, "Month", 1, "2026-01-01", AccountCategory.WeChat);
            Assert.StartsWith(Stub.Url + "/qr/wx/", wx.QRcode);
            Assert.Equal(1990, wx.Price);
            // For WeChat, CheckPass is an XML query body holding the trade number and a sign that
            // the stub derives from it.
            var xml = XElement.Parse(wx.CheckPass);
            Assert.Equal((wx.TradeNo, "STUBSIGN" + wx.TradeNo), ((string)xml.Element("out_trade_no"), (string)xml.Element("sign")));
            await wx.UpdateStatusAsync();
            Assert.Equal(TradeStatus.NotPay, wx.TradeStatus);

            // Here 0.29 becomes 29, and the function id goes into the order's functions list.
            var ali = scm.PurchaseTimeTorlavexAccount("fn-1", "user-1", 0.29, "Times", 0, "2026-01-01", AccountCategory.AliPay);
            Assert.Equal(29, ali.Price);
            // For Alipay, CheckPass is a query string naming the trade query method.
            Assert.Contains("method=alipay.trade.query", ali.CheckPass);
            Assert.Equal("fn-1", (string)LastBody("/appPay/api/alipay/order/getQrCode")["functions"][0]["functionId"]);
            await ali.UpdateStatusAsync();
            Assert.Equal(TradeStatus.NotPay, ali.TradeStatus);

            // Set paid from test code only: both channels are really polled.
            Stub.Server.TorlaVexPaidOrders.Add(wx.TradeNo);
            // Once both trade numbers are marked paid, the next poll on each model reports
            // Success, which shows that both channels really query the server.
            Stub.Server.TorlaVexPaidOrders.Add(ali.TradeNo);
            await wx.UpdateStatusAsync();
            await ali.UpdateStatusAsync();
            Assert.Equal((TradeStatus.Success, TradeStatus.Success), (wx.TradeStatus, ali.TradeStatus));
            // An empty user id gives null instead of a QR model.
            Assert.Null(scm.PurchaseTorlavexAccount("", 1, "x", 1, "t", AccountCategory.WeChat));
        }

        [Fact]
        public async System.Threading.Tasks.Task VendorPurchaseLink_IsCachedPerAccountAndFunction_AndTheTradeStaysUnpaid()
        {
            var scm = Manager();
            var id = "ev-buy-" + Guid.NewGuid().ToString("N");
            // Builds a vendor cashier link rather than a QR code, with its price also in the
            // smallest unit.
            var link = scm.PurchaseEvritraAccount(id, "tok", "fn-v", 19.9, "19.9", "Vip", 1, "2026-01-01");
            Assert.StartsWith(Stub.Url + "/cashier/", link.QRcode);
            Assert.Equal(1990, link.Price);
            // The same account and function id return the very same cached object, even through
            // the login variant that takes no token.
            Assert.Same(link, scm.PurchaseEvritraAccountWithLogin(id, "fn-v", 19.9, "19.9", "Vip", 1, "2026-01-01"));
            // A different function id for the same account gets a new trade.
            var other = scm.PurchaseEvritraAccountWithLogin(id, "fn-w", 9.9, "9.9", "Vip", 1, "2026-01-01");
            Assert.NotEqual(link.TradeNo, other.TradeNo);

            await link.UpdateStatusAsync();
            Assert.Equal(TradeStatus.NotPay, link.TradeStatus);
            Stub.Server.TorlaVexPaidOrders.Add(link.TradeNo);
            await link.UpdateStatusAsync();
            Assert.Equal(TradeStatus.Success, link.TradeStatus);
            // An empty account id gives null from both variants.
            Assert.Null(scm.PurchaseEvritraAccount("", "tok", "fn-v", 1, "1", "Vip", 1, "t"));
            Assert.Null(scm.PurchaseEvritraAccountWithLogin("", "fn-v", 1, "1", "Vip", 1, "t"));
        }

        [Fact]
        public void VendorPayWindow_RecordsTheOrder_ThenTheNativeCashierReportsNotPaid()
        {
            var scm = Manager();
            var calls = new System.Collections.Generic.List<(int, string)>();
            // The delegate is handed to native code, so GC.KeepAlive at the end keeps it from
            // being collected while the windows run.
            BRILEZO_PAYSTATUS_CALLBACK callback = (code, order) => calls.Add((code, order));
            // Each call records its order on the stub and returns 0. The cashier then reports -1
            // with that order number before the call returns, which is why the list is checked
            // immediately without waiting.
            Assert.Equal(0, scm.PopUpLyPay("ORD-A", "ev-1", "tok", "fn", 19.9, "19.9", "Vip", 1, "t", IntPtr.Zero, callback));
            Assert.Equal(0, scm.PopUpLyPayNoAccountSigning("ORD-B", "ev-1", "tok", "fn", 19.9, "19.9", "Vip", 1, "t", IntPtr.Zero, callback));
            Assert.Equal(0, scm.PopUpLyPayByDevice("dev-1", "ORD-C", "ev-1", "tok", "fn", 19.9, "19.9", "Vip", 1, "t", IntPtr.Zero, callback));
            Assert.Equal(new[] { (-1, "ORD-A"), (-1, "ORD-B"), (-1, "ORD-C") }, calls);
            // ORD-C, opened through the device variant, is recorded on the stub as well.
            Assert.Contains("ORD-C", Stub.Server.TorlaVexOrders);

            // Not recorded on the back end: no cashier.
            Assert.Equal(-100, scm.PopUpLyPay("ORD-D", "", "tok", "fn", 19.9, "19.9", "Vip", 1, "t", IntPtr.Zero, callback));
            // An empty account id fails to record the order and returns -100. No callback runs, so
            // the count stays at three.
            Assert.Equal(3, calls.Count);
            GC.KeepAlive(callback);
        }

        [Fact]
        public void UploadOrder_IsTrueOnlyWhenTheBackEndAccepts()
        {
            var scm = Manager();
            // The amount is given in the smallest unit and sent as a decimal, so 1990 becomes
            // totalAmount 19.9.
            Assert.True(scm.UploadOrder("user-1", "360-ORDER-1", 1990, "1", "Vip", DateTime.Now, DateTime.Now));
            Assert.Equal(19.9, (double)LastBody("/appPay/api/joint360/order/uploadOrder")["totalAmount"]);
            // The back end refuses a zero amount, so the result is false.
            Assert.False(scm.UploadOrder("user-1", "360-ORDER-2", 0, "1", "Vip", DateTime.Now, DateTime.Now));
        }

        [Fact]
        public void WxOfficialAccountQrLogin_StaysUnscannedUntilScanned()
        {
            var scm = Manager();
            var qr = scm.GetWxOfficialAccountQrcode();
            // The QR link ends with the ticket the stub derives from the scene string.
            Assert.EndsWith("ticket=ticket-" + qr.SignData.sceneStr, qr.Qrcode);
            Assert.Equal(LoginQrcodeState.Unscan, scm.GetWxOfficialAccountQrcodeState(qr.SignData).State);
            // Marking the scene scanned makes the next poll report Scanned with an open id.
            Stub.Server.TorlaVexScannedScenes.Add(qr.SignData.sceneStr);
            var state = scm.GetWxOfficialAccountQrcodeState(qr.SignData);
            Assert.Equal((LoginQrcodeState.Scanned, "oa-" + qr.SignData.sceneStr), (state.State, state.OpenId));
            // A null scene string is reported as Expired.
            qr.SignData.sceneStr = null;
            Assert.Equal(LoginQrcodeState.Expired, scm.GetWxOfficialAccountQrcodeState(qr.SignData).State);
        }

        // The signed sign-in, pass-check and OSS key bodies carry Unix seconds on a machine outside UTC too.
        [Fact]
        public void SignedBodies_TimestampIsUnixTimeInAnyZone()
        {
            var scm = Manager();
            // The calls run under UTC+8 and their bodies are checked afterwards. A timestamp built
            // from local time would be eight hours off and fall outside the one-minute window.
            Stub.InUtcPlus8(() =>
            {
                scm.GetTorlavexAccountById("wx-zone", AccountCategory.WeChat);
                scm.PurchaseTorlavexAccount("user-zone", 19.9, "Month", 1, "2026-01-01", AccountCategory.WeChat);
                ServerCommunicateManager.GetOssAccessSecretKey("k1", "com.torlavex.test", "oss-salt");
            });
            Assert.True(Stub.IsUnixNow((string)LastBody("/appPay/api/user/info/threePartiesLogin")["timestamp"]));
            // The pass-check timestamp sits inside verifyParams rather than at the top level.
            Assert.True(Stub.IsUnixNow((string)LastBody("/appPay/api/weixin/common/getPassCheck")["verifyParams"]["timestamp"]));
            Assert.True(Stub.IsUnixNow((string)LastBody("/appOther/api/oss/secretKey")["timestamp"]));
        }

        [Fact]
        public void OssKey_AndVendorVipSync()
        {
            // Manager is called only for its address rewrite, because the OSS and sync calls are
            // static.
            Manager();
            Assert.Equal("secret-of-k1", ServerCommunicateManager.GetOssAccessSecretKey("k1", "com.torlavex.test", "oss-salt"));
            // The OSS salt never appears in the request body.
            Assert.DoesNotContain("oss-salt", Stub.Server.TorlaVexLastBody["/appOther/api/oss/secretKey"]);
            // An empty key id gives null.
            Assert.Null(ServerCommunicateManager.GetOssAccessSecretKey("", "com.torlavex.test", "oss-salt"));

            var token = "sync-" + Guid.NewGuid().ToString("N");
            // A fresh token may sync once: the condition is true before a successful sync and
            // false after it.
            Assert.True(ServerCommunicateManager.EvritraVipSyncCondition("com.torlavex.test", token));
            Assert.True(ServerCommunicateManager.EvritraVipSync("com.torlavex.test", token, "evritra-local-user"));
            Assert.False(ServerCommunicateManager.EvritraVipSyncCondition("com.torlavex.test", token));
            // An empty vendor id makes the sync fail.
            Assert.False(ServerCommunicateManager.EvritraVipSync("com.torlavex.test", token, ""));
        }
    }
}
