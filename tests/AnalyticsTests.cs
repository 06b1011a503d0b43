/*
 * Drives the NetPowAnalysis and NetPowAnalysisMain reporting APIs (TrackManager, TorlaVexHelp,
 * UserConfig, PostClient) and checks what reaches the receiver at Stub.Url. Each test sends events
 * that carry a fresh GUID marker, then polls the captured event texts with Stub.WaitFor until a
 * matching one appears. This lets events that earlier tests left on the receiver be told apart.
 * Some checks read the raw text, including the space after each colon, and others parse it as a
 * JObject. The constructor resets the shared static post addresses and the refusal switch, so a
 * test that turns refusal on does not affect the next one.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CommonLibrary.Enums;
using NetPowAnalysis;
using NetPowAnalysisMain;
using NetPowAnalysisMain.TorlaVexAnsay;
using NetPowAnalysisMain.Utils;
using Newtonsoft.Json.Linq;
using Xunit;
using static NetPowAnalysisMain.MsgModels.PurchaseEventParamModel;

namespace Tests
{
    /// <summary>NetPowAnalysis and NetPowAnalysisMain against the stub analytics receiver.</summary>
    public class AnalyticsTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this setup runs before each one.
        /// </summary>
        public AnalyticsTests()
        {
            // The two clients are configured separately: NetPowAnalysis gets the full gzip receive
            // path, and NetPowAnalysisMain gets only the base address.
            NetPowAnalysis.PostClient.WMAPI = Stub.Url + "/api/log/gzip/receive";
            NetPowAnalysisMain.Utils.PostClient.url = Stub.Url;
            // PostClient_StoresFailedSendAndResendsAtNextStart turns refusal on. Leaving it on
            // would make every later send fail.
            Stub.Server.AnalyticsRefuse = false;
        }

        /// <summary>The first received event whose text contains marker.</summary>
        private static string WaitText(string marker) =>
            Stub.WaitFor(() => Stub.Server.AnalyticsSnapshot().FirstOrDefault(e => e.Contains(marker)), "an event with " + marker);

        // Init, then a purchase report reaches the receiver as "Notification" with its envelope,
        // as strict JSON whatever its text holds; the device part carries the stored install times.
        [Fact]
        public void VipPurchaseReport_SendsNotificationWithEnvelope()
        {
            // TrackManager is a shared instance, so each test that reports through it calls Init
            // first.
            TrackManager.Instance.Init("test.app", DataServicesPlatform.OB, new Version(1, 2, 3));
            // The "N" format gives 32 hex digits with no hyphens, so the order number appears
            // unchanged in the JSON text.
            var order = "order-" + Guid.NewGuid().ToString("N");
            TrackManager.Instance.VipPurchaseReport("one_year", 99, "CNY", "wechat", order, true, "直接购买", "vip-year");

            var text = WaitText(order);
            // Each envelope key must appear exactly as quoted key, colon, space. This also fixes
            // the text layout the serializer writes.
            foreach (var key in new[] { "u", "a", "d", "id", "c", "g", "s", "en", "et", "ep" })
            {
                Assert.Contains("\"" + key + "\": ", text);
            }
            Assert.Contains("\"en\": \"Notification\"", text);
            Assert.Contains("\"ns\": \"OB\"", text);
            Assert.Contains("\"purchase_amount\": 99", text);
            Assert.Contains("\"purchase_state\": \"success\"", text);
            Assert.Contains("\"Purchase_Content\": \"vip-year\"", text);
            // The sign is allowed in the pattern so that a negative install time fails the "> 0"
            // check instead of failing to match.
            Assert.True(long.Parse(Regex.Match(text, "\"install_time\": (-?\\d+)").Groups[1].Value) > 0);

            var order2 = "order-" + Guid.NewGuid().ToString("N");
            // The null source and the content with quotes and backslashes check that the message
            // is valid JSON for JObject.Parse, and that the content comes back character for
            // character.
            TrackManager.Instance.VipPurchaseReport("one_year", 99, "CNY", "wechat", order2, true, null, "vip \"year\" C:\\pdf");
            var second = JObject.Parse(WaitText(order2));
            Assert.Equal("vip \"year\" C:\\pdf", (string)second["ep"]["Purchase_Content"]);
            // A null source stays a JSON null rather than becoming text.
            Assert.Equal(JTokenType.Null, second["ep"]["purchase_source"].Type);
            Assert.Equal(JTokenType.Boolean, second["u"]["v"].Type);
            // The install and update times in the event parameters must equal the device part's fi
            // and lu values.
            Assert.Equal((long)second["ep"]["install_time"], (long)second["d"]["fi"]);
            Assert.Equal((long)second["ep"]["last_update_time"], (long)second["d"]["lu"]);
        }

        // A load/error report is a "WindowsEventLog" event; backslashes become "-".
        [Fact]
        public void LoadedReport_SendsWindowsEventLog()
        {
            TrackManager.Instance.Init("test.app", DataServicesPlatform.OB, new Version(1, 2, 3));
            var marker = Guid.NewGuid().ToString("N");
            // This is a verbatim string, so the backslashes are literal. Each one is expected to
            // come back as "-", giving "C:-err-<marker>".
            TrackManager.Instance.LoadedReport("test.app", @"C:\err\" + marker);

            var text = WaitText(marker);
            Assert.Contains("\"en\": \"WindowsEventLog\"", text);
            Assert.Contains("\"AppName\": \"test.app\"", text);
            Assert.Contains("\"Error\": \"C:-err-" + marker + "\"", text);
        }

        // Launches and launch days are counted and saved; the install time is fixed once and kept.
        [Fact]
        public void UserConfig_CountsLaunchesAndKeepsInstallTime()
        {
            // UserConfig keeps its state across tests. Setting the last launch date to yesterday
            // and the launch days to 1 makes the day count predictable. The launch count is not
            // reset, so it is read as a baseline.
            var config = UserConfig.Instance;
            config.LastLaunchDate = DateTime.Now.AddDays(-1).ToString();
            config.LaunchDays = 1;
            int times = config.LaunchTimes;

            // The first call falls on a new day, so launch days go from 1 to 2. The second call is
            // on the same day and leaves them at 2. Both calls add one to the launch count.
            config.UserLaunchedApp();
            config.UserLaunchedApp();

            Assert.Equal(times + 2, config.LaunchTimes);
            Assert.Equal(2, config.LaunchDays);
            Assert.False(config.IsNewUser());
            // InitialConfig reads the saved configuration back, which shows that UserLaunchedApp
            // saves what it counts.
            var saved = UserConfig.InitialConfig();
            Assert.Equal(times + 2, saved.LaunchTimes);
            Assert.Equal(2, saved.LaunchDays);

            // A first run (nothing saved yet), then a later run that reads the saved setting.
            var settings = (ApplicationSettingsBase)typeof(UserConfig).Assembly.GetType("NetPowAnalysis.Properties.Settings").GetProperty("Default").GetValue(null);
            // The Settings object is reached by reflection. DateTime.MinValue is the value that
            // counts as not yet saved.
            settings["FirstInstallTime"] = DateTime.MinValue;
            long first = new UserConfig().GetFirstInstallTime();
            // The result is in Unix milliseconds, so it must lie between 1 and the current time.
            Assert.InRange(first, 1, DateTimeOffset.Now.ToUnixTimeMilliseconds());
            // Reload throws away in-memory values and rereads the persisted ones. An equal result
            // shows the first value was saved rather than worked out again.
            settings.Reload();
            Assert.Equal(first, new UserConfig().GetFirstInstallTime());
        }

        // Every TorlaVexHelp report reaches the receiver through PostClient's queue.
        [Fact]
        public void TorlaVexHelp_EveryReportReachesReceiver()
        {
            // The channel given here, "WMS", comes back as the callback's "c" field.
            NetPowAnalysisManager.Init("test.app", "WMS", new Version(2, 0, 0));
            var m = Guid.NewGuid().ToString("N");
            var since = Stub.Server.AnalyticsSnapshot().Count;

            // The install report carries the marker in the callback's customProperty. The three
            // install-step events follow it in the same session.
            TorlaVexHelp.SendInstallReport(m);
            TorlaVexHelp.Instance.SendCustonPointsByButton("btn-" + m, "成功");
            TorlaVexHelp.Instance.SendCustonPoints("evt-" + m, "act-" + m, "0");
            TorlaVexHelp.SendFunctionCustonPointsReport("fn-" + m, "loc-" + m, "act", "1", "why");
            TorlaVexHelp.LoginStatueReport("login-" + m);
            TorlaVexHelp.ReportPurchase(PurchaseCategory.one_year, 99, "CNY", "alipay", "order-" + m, true, null, "content");

            // Stub.Event finds an event by its name and a parameter value.
            var callback = Stub.WaitFor(() => Stub.Event("np_callback_event", "customProperty", m), "callback");
            Assert.Equal("test.app", (string)callback["a"]["ad"]);
            Assert.Equal("WMS", (string)callback["c"]);
            Assert.Equal("b", (string)callback["u"]["type"]);
            foreach (var key in new[] { "id", "u", "a", "d", "s", "et", "g" })
            {
                Assert.NotNull(callback.Property(key));
            }
            Stub.WaitFor(() => Stub.Event("按钮点击事件", "Location", "btn-" + m), "button");
            Stub.WaitFor(() => Stub.Event("evt-" + m, "Location", "act-" + m), "custom");
            // The last argument of SendFunctionCustonPointsReport comes back as the FailReason
            // parameter.
            Assert.Equal("why", (string)Stub.WaitFor(() => Stub.Event("fn-" + m, "Location", "loc-" + m), "function")["ep"]["FailReason"]);
            Stub.WaitFor(() => Stub.Event("登录状态", "Location", "login-" + m), "login");
            var purchase = Stub.WaitFor(() => Stub.Event("Notification", "purchase_order", "order-" + m), "purchase");
            // The null purchase source is reported as this default text, unlike TrackManager,
            // which keeps it null.
            Assert.Equal("直接购买", (string)purchase["ep"]["purchase_source"]);
            Assert.Equal("one_year", (string)purchase["ep"]["purchase_length"]);
            // SerialNo carries the same number as the amount, 99.
            Assert.Equal(("content", 99), ((string)purchase["ep"]["Purchase_Content"], (int)purchase["ep"]["SerialNo"]));
            // The three install steps of the same session, besides the callback above.
            foreach (var step in new[] { "安装成功", "点击启动按钮", "成功启动软件" })
            {
                // Every install step must share the callback's session id "s".
                Assert.Equal((string)callback["s"], (string)Stub.WaitFor(() => Stub.Event("安装过程", "Location", step, since), step)["s"]);
            }
        }

        // A first send that fails is stored; a later start on the same day resends it and deletes it.
        [Fact]
        public void PostClient_StoresFailedSendAndResendsAtNextStart()
        {
            NetPowAnalysisManager.Init("test.app", "WMS", new Version(2, 0, 0));
            var m = Guid.NewGuid().ToString("N");
            // This counts today's stored failed uploads that carry the marker.
            Func<int> stored = () => DBHelper.GetUploadFailStringForToday().Count(s => s.Contains(m));

            // Refusal is switched on inside try, so the finally block switches it off even if the
            // wait times out.
            Stub.Server.AnalyticsRefuse = true;
            try
            {
                // A page event also sends its derived click message: two messages carry the marker.
                TorlaVexHelp.SendFunctionCustonPointsReport("fail-" + m, "loc-" + m, "act", "1", "");
                Stub.WaitFor(() => stored() == 2, "both failed messages stored");
            }
            finally
            {
                Stub.Server.AnalyticsRefuse = false;
            }
            // While refusing, the receiver kept nothing that carries the marker.
            Assert.DoesNotContain(Stub.Server.AnalyticsSnapshot(), e => e.Contains(m));

            // A new PostClient acts as the next start of the app, which resends today's stored
            // failures.
            new NetPowAnalysisMain.Utils.PostClient();

            // With a null parameter and value, the event is matched by its name alone.
            Stub.WaitFor(() => Stub.Event("fail-" + m, null, null), "the stored page event resent");
            Stub.WaitFor(() => Stub.Event("按钮点击事件", "Location", "loc-" + m), "the stored click resent");
            // A successful resend removes the stored copies, so the count drops to zero.
            Stub.WaitFor(() => stored() == 0, "resent messages deleted");
        }
    }
}
