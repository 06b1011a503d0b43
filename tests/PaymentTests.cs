using CamoryUI;
using NetPowAnalysisMain;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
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
    /// TorlaVex.Payment, TorlaVex.AnalysisReport, TorlaVex.Tool and CamoryUI as 007 calls them,
    /// against stubs/Server and the native stand-in.
    /// </summary>
    public class PaymentTests
    {
        /// <summary>Points every address 003 names at the stub server and starts PaymentManager as PayHelper does.</summary>
        private static PaymentManager Start()
        {
            foreach (var field in typeof(ServerCommunicateManager).GetFields().Concat(typeof(QRcodeModel).GetFields())
                .Where(f => f.IsStatic && f.FieldType == typeof(string) && ((string)f.GetValue(null) ?? "").StartsWith("https://")))
            {
                field.SetValue(null, Regex.Replace((string)field.GetValue(null), "^https://[^/]+", Stub.Url));
            }
            PaymentManager.Initialize("aliApp", "com.test.payment", "salt", "1001", "2002", "", "1.0.0");
            return PaymentManager.Instance;
        }

        private static PrivilegeItem Item(PrivilegeCategory category = PrivilegeCategory._1month) => new PrivilegeItem
        {
            Category = category, Description = "会员", Discount = 1, Unit = "CNY", OriginalPrice = 19.9, FunctionId = "0610", PurchaseType = "subscribe"
        };

        [Fact]
        public void GetLang_GivesTheTextOfEachKey007Uses()
        {
            foreach (var key in new[] { "FreeTimeEx", "NeedVip", "Nopackageavailable", "NoExpiration", "Membersand", "dayswillitexpire", "ClicktoactivateVIP", "PermanentMember", "RenewalOfMembership", "ActivateMembership" })
            {
                Assert.NotEqual(key, CUI.GetLang(key));
                Assert.Equal(CUI.GetLang(key), key.GetLang());
            }
            Assert.Equal("永久会员", "PermanentMember".GetLang());
            Assert.Equal("NoSuchKey", "NoSuchKey".GetLang());
        }

        /// <summary>Waits for a 006 event, received after the first <paramref name="since"/> events, that matches.</summary>
        private static JObject WaitEvent(int since, Func<JObject, bool> match)
        {
            for (int i = 0; i < 150; i++)
            {
                foreach (var e in Stub.Server.AnalyticsSnapshot().Skip(since))
                {
                    JObject o;
                    try { o = JObject.Parse(e); } catch (Exception) { continue; }
                    if (match(o)) return o;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("no matching event");
        }

        private static bool Is(JObject o, string en, string key, string value) => (string)o["en"] == en && (string)o["ep"]?[key] == value;

        [Fact]
        public void AnalysisReportHelper_EveryEventReachesReceiver()
        {
            NetPowAnalysisMain.Utils.PostClient.url = Stub.Url;
            NetPowAnalysisManager.Init("torlavex.test", "putao", new Version(1, 0, 0));
            var m = Guid.NewGuid().ToString("N");
            int since = Stub.Server.AnalyticsSnapshot().Count;

            AnalysisReportHelper.Report_LoginState();
            AnalysisReportHelper.Report_ClickLogin();
            AnalysisReportHelper.Report_ClickLoginOut();
            AnalysisReportHelper.Report_RefreshCurrentAccount();
            AnalysisReportHelper.Report_UserInfoPopup();
            AnalysisReportHelper.Report_CustomEvent("弹出Vip限制窗", AnalysisReportHelper.AddKeyValue("Location", "loc-" + m));
            AnalysisReportHelper.Report_OpenVipPage("src-" + m);
            AnalysisReportHelper.Report_VipBuy(PrivilegeCategory.QuarterlyVip, 5900, "CNY", "putao", "q-" + m);
            AnalysisReportHelper.Report_VipBuy(PrivilegeCategory.ProHD4k, 100, "CNY", "microsoft", "p-" + m, false);
            SEMDataReport.SendNewUserPaymentMsg(5900);
            SEMDataReport.SendDownloaderMsg(SemConvertType.BuyVip, false, "q-" + m);

            WaitEvent(since, o => Is(o, "登录状态", "Location", "登录成功"));
            WaitEvent(since, o => Is(o, "登录状态", "Location", "点击登录"));
            foreach (var button in new[] { "退出登录", "刷新账户信息", "个人信息弹窗" })
                WaitEvent(since, o => Is(o, "按钮点击事件", "Location", button));
            WaitEvent(since, o => Is(o, "弹出Vip限制窗", "Location", "loc-" + m));
            WaitEvent(since, o => Is(o, "打开会员页", "Location", "src-" + m));
            // The purchase carries the plan length as 006's category and the last VIP page's source.
            var quarter = WaitEvent(since, o => Is(o, "Notification", "purchase_order", "q-" + m));
            Assert.Equal("three_month", (string)quarter["ep"]["purchase_length"]);
            Assert.Equal("src-" + m, (string)quarter["ep"]["purchase_source"]);
            Assert.Equal("success", (string)quarter["ep"]["purchase_state"]);
            var forever = WaitEvent(since, o => Is(o, "Notification", "purchase_order", "p-" + m));
            Assert.Equal("permanent", (string)forever["ep"]["purchase_length"]);
            Assert.Equal("cancel", (string)forever["ep"]["purchase_state"]);
            WaitEvent(since, o => Is(o, "SEM新用户付费", "ActionType", "5900"));
            WaitEvent(since, o => Is(o, "SEM转化回传", "Location", "BuyVip") && (string)o["ep"]["ActionType"] == "q-" + m);
        }

        [Fact]
        public void DataConversionUtils_NullOrTextGivesZero()
        {
            Assert.Equal(0, DataConversionUtils.GetDoubleFromString(null));
            Assert.Equal(0, DataConversionUtils.GetDoubleFromString("abc"));
            Assert.Equal(59, DataConversionUtils.GetDoubleFromString("59"));
        }
    }
}
