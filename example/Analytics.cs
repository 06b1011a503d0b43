/*
 * The host's part for the analytics libraries 001 (NetPowAnalysis) and 006 (NetPowAnalysisMain):
 * points both upload addresses at the stand-in, starts both as the host does, records a launch and
 * sends one event of each kind. The stand-in prints every event it receives.
 */
using System;
using System.Threading;
using CommonLibrary.Enums;
using NetPowAnalysis;
using NetPowAnalysisMain;
using NetPowAnalysisMain.TorlaVexAnsay;
using static NetPowAnalysisMain.MsgModels.PurchaseEventParamModel;

namespace Example
{
    static class Analytics
    {
        public static void Run(string url)
        {
            NetPowAnalysis.PostClient.WMAPI = url + "/api/log/gzip/receive";
            NetPowAnalysisMain.Utils.PostClient.url = url;
            NetPowAnalysisManager.ExceptionAction = e => Console.WriteLine("006 upload failed: " + e.Message);

            // Under Mono each upload 006 runs on a pool thread waits on another pool thread for its
            // reply; with the default minimum the pool grows slowly and the uploads stall for seconds.
            ThreadPool.SetMinThreads(32, 32);
            // Start, as the host does.
            var version = new Version(1, 0, 0);
            TrackManager.Instance.Init("example.app", DataServicesPlatform.OB, version);
            NetPowAnalysisManager.Init("example.app", "OB", version);
            UserConfig.Instance.UserLaunchedApp();
            Console.WriteLine("001 launches: " + UserConfig.Instance.LaunchTimes + ", launch days: " + UserConfig.Instance.LaunchDays
                + ", new user: " + UserConfig.Instance.IsNewUser() + ", installed (ms): " + UserConfig.Instance.GetFirstInstallTime());

            // 001: purchase and load/error events.
            TrackManager.Instance.VipPurchaseReport("one_year", 99, "CNY", "wechat", "example-order-1", true, "直接购买", "vip");
            TrackManager.Instance.LoadedReport("example.app", "no error");

            // 006: install funnel, button, custom, function, login and purchase events.
            TorlaVexHelp.SendInstallReport(DateTimeOffset.Now.ToUnixTimeSeconds().ToString());
            TorlaVexHelp.Instance.SendCustonPointsByButton("会员中心-登录", "成功");
            TorlaVexHelp.Instance.SendCustonPoints("example_event", "打开", "0");
            TorlaVexHelp.SendFunctionCustonPointsReport("example_function", "首页", "转换", "0");
            TorlaVexHelp.LoginStatueReport("点击登录");
            TorlaVexHelp.ReportPurchase(PurchaseCategory.one_year, 99, "CNY", "alipay", "example-order-2", true, null, "vip");

            // Both libraries upload in the background; give them time before the program ends.
            Thread.Sleep(3000);
            Console.WriteLine("analytics: events sent to " + url + " (the stand-in prints each one)");
        }
    }
}
