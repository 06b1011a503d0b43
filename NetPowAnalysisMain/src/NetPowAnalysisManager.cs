/*
 * The host's start for NetPowAnalysisMain. Init hands the app's name, channel and version to NetPowParamFactory,
 * which fills every message with them (ReportPurchase drops calls until then), and starts
 * PostClient, which first resends today's stored failures. ExceptionAction, when the host sets it,
 * receives every failed upload attempt.
 */
using NetPowAnalysisMain.Utils;
using System;

namespace NetPowAnalysisMain
{
    public static class NetPowAnalysisManager
    {
        public static Action<Exception> ExceptionAction { get; set; }

        /// <summary>
        /// Call once at start, before any report. A null appVersion is sent as null.
        /// </summary>
        public static void Init(string appName, string channelName, Version appVersion)
        {
            NetPowParamFactory.Instance.Init(appName, channelName, appVersion?.ToString());
            var client = PostClient.Instance;
        }
    }
}
