/*
 * Runs the payment, analytics-report and UI-text calls against the local stub server and checks
 * both the returned values and what the server recorded. Every payment test calls Start first,
 * because Start redirects the service addresses and initializes the shared PaymentManager before
 * anything uses it. Native payment callbacks and analytics uploads arrive later and on other
 * threads. The tests therefore poll for them with Stub.WaitFor and lock the shared lists they
 * read.
 */
using CamoryUI;
using NetPowAnalysisMain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorlaVex.AnalysisReport;
using TorlaVex.AnalysisReport.Sem;
using TorlaVex.Common.Enums;
using TorlaVex.Payment;
using TorlaVex.Payment.Model;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// TorlaVex.Payment, TorlaVex.AnalysisReport, TorlaVex.Tool and CamoryUI as TorlaVex.AccountPay calls them,
    /// against stubs/Server and the native stand-in.
    /// </summary>
    public class PaymentTests
    {
        /// <summary>Points every address TorlaVex.ServerCommunicate names at the stub server (as TorlaVex.ServerCommunicate's tests do) and starts PaymentManager as PayHelper does.</summary>
        private static PaymentManager Start()
        {
            // This must run before Initialize. It rewrites every public static https address to
            // the stub server, so the manager built next only talks to the stub. Its returned
            // instance is not used here.
            ServerCommunicateTests.Manager();
            // The app id, package name and the two numeric ids match Manager's arguments, while
            // the salt and version differ. The vendor key is taken from
            // ServerCommunicateManager.EvritraKey.
            PaymentManager.Initialize("ali-app", "com.torlavex.test", "salt", "1001", "2002", ServerCommunicateManager.EvritraKey, "1.0.0");
            // The shared Instance is returned rather than a new object, so each test works with
            // the manager that Initialize configured.
            return PaymentManager.Instance;
        }

        /// <summary>
        /// Builds a plan priced at 19.9 CNY with discount 1 for function 0610. Only the category
        /// varies, so every price assertion below stays the same whichever category a test picks.
        /// </summary>
        private static PrivilegeItem Item(PrivilegeCategory category = PrivilegeCategory._1month) => new PrivilegeItem
        {
            Category = category, Description = "Vip", Discount = 1, Unit = "CNY", OriginalPrice = 19.9, FunctionId = "0610", PurchaseType = "subscribe"
        };

        [Fact]
        public async Task GetPrivileges_GivesThePlansWithTheirDiscountPrice()
        {
            // Three function ids are requested, and the result is checked in the same order as the
            // request.
            var plans = await Start().GetPrivileges(new[] { "0610", "0611", "0612" });
            Assert.Equal(new[] { "0610", "0611", "0612" }, plans.Select(p => p.FunctionId).ToArray());
            // 0610, 0611 and 0612 map to one, three and twelve months.
            Assert.Equal(new[] { PrivilegeCategory._1month, PrivilegeCategory._3month, PrivilegeCategory._12month }, plans.Select(p => p.Category).ToArray());
            // The server's discount is a multiplier: 199 at 0.6 is exactly 119.4.
            Assert.Equal(119.4, plans[2].DiscountPrice);
            // The unit comes back as the server's currency text.
            Assert.Equal("CNY", plans[0].Unit);
        }

        [Fact]
        public async Task BuyPrivileges_QrForWeChatAlipayAndVendor_StaysUnpaid()
        {
            var pm = Start();
            // A new user id each run keeps orders left on the shared stub server by other runs
            // from affecting this one.
            var user = "tv-" + Guid.NewGuid().ToString("N");
            // The three account categories take different order paths, but each must still yield a
            // QR link served by the stub.
            foreach (var category in new[] { AccountCategory.WeChat, AccountCategory.AliPay, AccountCategory.Evritra })
            {
                // The category is QuarterlyVip and the price is Item's 19.9. The two dates are
                // fixed so the body check below can match their exact text.
                var qr = await pm.BuyPrivileges(Item(PrivilegeCategory.QuarterlyVip), user, "token-" + user, category, DataServicesPlatform.putao,
                    new DateTime(2024, 1, 2, 3, 4, 5), new DateTime(2024, 2, 3, 4, 5, 6));
                Assert.StartsWith(Stub.Url + "/", qr.QRcode);
                // The price is in the smallest unit, so 19.9 becomes 1990.
                Assert.Equal(1990, qr.Price);
                // The order is polled without being marked paid on the stub, so it must remain
                // NotPay.
                await qr.UpdateStatusAsync();
                Assert.Equal(TradeStatus.NotPay, qr.TradeStatus);
            }
            // The vendor order carries the plan length code, the channel suffix and the install and update times.
            var body = Stub.Server.TorlaVexLastBody["/appPay/api/evritra/order/trade"];
            // vipLength 3 follows from QuarterlyVip, and "Vip-putao" joins the item's Description
            // "Vip" with the platform name.
            Assert.Contains("\"vipLength\":3", body);
            Assert.Contains("\"productName\":\"Vip-putao\"", body);
            // The two times are written as yyyy-MM-dd HH:mm:ss and joined by a hyphen, with the
            // first date given first.
            Assert.Contains("2024-01-02 03:04:05-2024-02-03 04:05:06", body);
        }

        [Fact]
        public void PopUpLyPay_BothWindowsReachTheNativeStandInAndCallBackNotPaid()
        {
            var pm = Start();
            var item = Item();
            var calls = new List<Tuple<bool, string, PrivilegeItem>>();
            // Callbacks can arrive on another thread, so the list is locked both when adding and
            // when counting.
            Action<bool, string, PrivilegeItem> callback = (paid, orderNo, privilege) => { lock (calls) { calls.Add(Tuple.Create(paid, orderNo, privilege)); } };
            // A zero window handle is passed. A return of 0 means the pay window was started, and
            // its outcome arrives later through callback.
            Assert.Equal(0, pm.PopUpLyPay(IntPtr.Zero, item, "ev-1", "tok", DataServicesPlatform.Evritra, DateTime.Now, DateTime.Now, callback));
            Assert.Equal(0, pm.PopUpLyPayNoAccountSigning(IntPtr.Zero, item, "ev-1", "tok", DataServicesPlatform.Evritra, DateTime.Now, DateTime.Now, callback));
            // Polls every 100 ms for up to 30 seconds (300 tries) until both callbacks have run.
            Stub.WaitFor(() => { lock (calls) { return calls.Count == 2; } }, "both callbacks");
            foreach (var call in calls)
            {
                // Neither window is paid, so paid is false for both.
                Assert.False(call.Item1);
                // The order number is exactly 21 digits.
                Assert.Matches("^\\d{21}$", call.Item2);
                // The server thread may still be writing TorlaVexOrders, so it is locked while
                // being read.
                lock (Stub.Server.TorlaVexOrders)
                {
                    Assert.Contains(call.Item2, Stub.Server.TorlaVexOrders);
                }
                // The callback receives the same PrivilegeItem instance that was passed in.
                Assert.Same(item, call.Item3);
            }
        }

        [Fact]
        public void GetLang_GivesTheTextOfEachKey007Uses()
        {
            foreach (var key in new[] { "FreeTimeEx", "NeedVip", "Nopackageavailable", "NoExpiration", "Membersand", "dayswillitexpire", "ClicktoactivateVIP", "PermanentMember", "RenewalOfMembership", "ActivateMembership" })
            {
                // Each key must resolve to some text other than itself.
                Assert.NotEqual(key, CUI.GetLang(key));
            }
            // The extension-method form performs the same lookup.
            Assert.Equal("永久会员", "PermanentMember".GetLang());
            // An unknown key falls back to the key itself, which is why the loop above compares
            // each result against its own key.
            Assert.Equal("NoSuchKey", "NoSuchKey".GetLang());
        }

        [Fact]
        public void AnalysisReportHelper_EveryEventReachesReceiver()
        {
            // Analytics uploads go to the stub's base URL, and this must be set before Init.
            NetPowAnalysisMain.Utils.PostClient.url = Stub.Url;
            NetPowAnalysisManager.Init("torlavex.test", "putao", new Version(1, 0, 0));
            // A unique marker per run tells this run's events apart from events that other tests
            // have sent.
            var m = Guid.NewGuid().ToString("N");
            // The analytics log is shared, so only events received after this count are searched.
            int since = Stub.Server.AnalyticsSnapshot().Count;

            AnalysisReportHelper.Report_LoginState();
            AnalysisReportHelper.Report_ClickLogin();
            AnalysisReportHelper.Report_ClickLoginOut();
            AnalysisReportHelper.Report_RefreshCurrentAccount();
            AnalysisReportHelper.Report_UserInfoPopup();
            AnalysisReportHelper.Report_CustomEvent("弹出Vip限制窗", AnalysisReportHelper.AddKeyValue("Location", "loc-" + m));
            AnalysisReportHelper.Report_OpenVipPage("src-" + m);
            // The second purchase passes false, which is reported as purchase_state cancel.
            // ProHD4k maps to the permanent length.
            AnalysisReportHelper.Report_VipBuy(PrivilegeCategory.QuarterlyVip, 5900, "CNY", "putao", "q-" + m);
            AnalysisReportHelper.Report_VipBuy(PrivilegeCategory.ProHD4k, 100, "CNY", "microsoft", "p-" + m, false);
            SEMDataReport.SendNewUserPaymentMsg(5900);
            SEMDataReport.SendDownloaderMsg(SemConvertType.BuyVip, false, "q-" + m);

            // Login state and login click are both logged as "登录状态" and differ only in Location.
            foreach (var location in new[] { "登录成功", "点击登录" })
            {
                Stub.WaitFor(() => Stub.Event("登录状态", "Location", location, since), location);
            }
            // Logging out, refreshing and the user-info popup are logged as button clicks whose
            // Location is the button text.
            foreach (var button in new[] { "退出登录", "刷新账户信息", "个人信息弹窗" })
            {
                Stub.WaitFor(() => Stub.Event("按钮点击事件", "Location", button, since), button);
            }
            Stub.WaitFor(() => Stub.Event("弹出Vip限制窗", "Location", "loc-" + m, since), "custom");
            Stub.WaitFor(() => Stub.Event("打开会员页", "Location", "src-" + m, since), "VIP page");
            // The purchase carries the plan length as NetPowAnalysisMain's category and the last VIP page's source.
            var quarter = Stub.WaitFor(() => Stub.Event("Notification", "purchase_order", "q-" + m, since), "quarter");
            // purchase_source carries the src marker only because Report_OpenVipPage ran before
            // Report_VipBuy.
            Assert.Equal("three_month", (string)quarter["ep"]["purchase_length"]);
            Assert.Equal("src-" + m, (string)quarter["ep"]["purchase_source"]);
            Assert.Equal("success", (string)quarter["ep"]["purchase_state"]);
            var forever = Stub.WaitFor(() => Stub.Event("Notification", "purchase_order", "p-" + m, since), "forever");
            Assert.Equal("permanent", (string)forever["ep"]["purchase_length"]);
            Assert.Equal("cancel", (string)forever["ep"]["purchase_state"]);
            // The new-user payment amount 5900 is carried as the ActionType text.
            Stub.WaitFor(() => Stub.Event("SEM新用户付费", "ActionType", "5900", since), "SEM payment");
            // The conversion puts the order id in ActionType and the conversion type name BuyVip
            // in Location.
            Assert.Equal("BuyVip", (string)Stub.WaitFor(() => Stub.Event("SEM转化回传", "ActionType", "q-" + m, since), "SEM conversion")["ep"]["Location"]);
        }
    }
}
