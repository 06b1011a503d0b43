/*
 * Reporting entry point. Init passes package details to AnalysisData once. After that, each report
 * builds a parameter dictionary, wraps it through AnalysisData.GetAnalysisData and hands it to
 * PostClient.SendEventToWM without waiting. SemDic and IsVip are shared state that AnalysisData
 * reads when it builds the user section of the first event.
 */
using CommonLibrary.Enums;
using log4net;
using NetPowAnalysis.Analysis;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NetPowAnalysis
{
    public class TrackManager
    {
        /// <summary>
        /// Sent as "v" in the user section. AnalysisData caches that section at the first event, so
        /// later changes to this flag are not sent.
        /// </summary>
        public bool IsVip;

        private static TrackManager _Instance;

        /// <summary>
        /// Campaign tags. AnalysisData copies keywordId, creativeid, groupid, planid, qhclickid and
        /// pageVersion from here. Fill it before the first event, because that section is cached.
        /// </summary>
        public static Dictionary<string, object> SemDic = new Dictionary<string, object>();


        public static TrackManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new TrackManager();
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Call this before any report. Any exception, including one from a null packageVersion, is
        /// swallowed here.
        /// </summary>
        public void Init(string packageName, DataServicesPlatform packageChannel, Version packageVersion)
        {
            try
            {
                AnalysisData.Init(packageName, packageChannel.ToString(), packageVersion.ToString());
            }
            catch
            {
            }
        }

        public void VipPurchaseReport(string category, int amount, string unit, string channel, string orderNo, bool suc, string purchaseSource, string purchaseContent = "")
        {
            try
            {
                // install_time and last_update_time stay 0 if Init has not run. GetAnalysisData
                // later adds active_tag and overwrites totalCount in this dictionary.
                Dictionary<string, object> paramsData = new Dictionary<string, object>
                {
                    { "purchase_amount", amount },
                    { "purchase_unit", unit },
                    { "purchase_mode", channel },
                    { "purchase_times", 1 },
                    { "purchase_source", purchaseSource },
                    { "purchase_length", category },
                    { "purchase_state", suc ? "success" : "cancel" },
                    { "purchase_type", "normal" },
                    { "purchase_order", orderNo },
                    { "install_time", AnalysisData._firstInstall },
                    { "last_update_time",AnalysisData._lastUpdate},
                    { "SerialNo",amount },
                    { "totalCount",amount },
                    { "Purchase_Content",purchaseContent },
                };
                // Not awaited, so the returned text, including any error text, is discarded.
                PostClient.SendEventToWM(AnalysisData.GetAnalysisData("Notification", paramsData));
            }
            catch (Exception)
            {
            }
        }

        public void LoadedReport(string appName, string errorStr)
        {
            // No try/catch here, unlike VipPurchaseReport, so an exception while building the
            // event reaches the caller.
            Dictionary<string, object> paramsData = new Dictionary<string, object>
                {
                    { "AppName", appName },
                    { "Error", StrFormat( errorStr) },
                };
            PostClient.SendEventToWM(AnalysisData.GetAnalysisData("WindowsEventLog", paramsData));
        }

        /// <summary>
        /// Null becomes empty and each backslash becomes "-", so C:\x becomes C:-x.
        /// </summary>
        private string StrFormat(string str)
        {
            if (str == null)
            {
                str = "";
            }

            str = str.Replace("\\", "-");

            return str;
        }
    }
}
