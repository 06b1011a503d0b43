/*
 * The TorlaVex screens' analytics events, sent through NetPowAnalysisMain's TorlaVexHelp (which queues them for
 * upload). The host starts NetPowAnalysisMain itself; a purchase reported before that is dropped by NetPowAnalysisMain. The
 * source of the last opened VIP page is kept and sent as the purchase source.
 */
using NetPowAnalysisMain.TorlaVexAnsay;
using System.Collections.Generic;
using System.Linq;
using TorlaVex.Common.Enums;
using static NetPowAnalysisMain.MsgModels.PurchaseEventParamModel;

namespace TorlaVex.AnalysisReport
{
    public static class AnalysisReportHelper
    {
        /// <summary>
        /// 最近一次打开会员页的来源，作为购买来源上报（null 时 NetPowAnalysisMain 记为直接购买）
        /// </summary>
        private static string purchaseSource;

        /// <summary>
        /// 登录成功
        /// </summary>
        public static void Report_LoginState()
        {
            TorlaVexHelp.LoginStatueReport("登录成功");
        }

        /// <summary>
        /// 点击登录
        /// </summary>
        public static void Report_ClickLogin()
        {
            TorlaVexHelp.LoginStatueReport("点击登录");
        }

        /// <summary>
        /// 点击退出登录
        /// </summary>
        public static void Report_ClickLoginOut()
        {
            TorlaVexHelp.Instance.SendCustonPointsByButton("退出登录", "成功");
        }

        /// <summary>
        /// 刷新账户信息
        /// </summary>
        public static void Report_RefreshCurrentAccount()
        {
            TorlaVexHelp.Instance.SendCustonPointsByButton("刷新账户信息", "成功");
        }

        /// <summary>
        /// 弹出个人信息窗
        /// </summary>
        public static void Report_UserInfoPopup()
        {
            TorlaVexHelp.Instance.SendCustonPointsByButton("个人信息弹窗", "成功");
        }

        /// <summary>
        /// 打开会员页
        /// </summary>
        /// <param name="source">打开来源</param>
        public static void Report_OpenVipPage(string source)
        {
            purchaseSource = source;
            TorlaVexHelp.SendFunctionCustonPointsReport("打开会员页", source);
        }

        /// <summary>
        /// 自定义事件，键为 Location、ActionType、EventStatus、FailReason
        /// </summary>
        public static void Report_CustomEvent(string eventName, params KeyValuePair<string, string>[] keyValues)
        {
            TorlaVexHelp.SendFunctionCustonPointsReport(eventName, GetValue(keyValues, "Location"), GetValue(keyValues, "ActionType"), GetValue(keyValues, "EventStatus"), GetValue(keyValues, "FailReason"));
        }

        /// <summary>
        /// 键的值，同一键取最后一个，没有时为空串
        /// </summary>
        private static string GetValue(KeyValuePair<string, string>[] keyValues, string key)
        {
            return keyValues.LastOrDefault(v => v.Key == key).Value ?? "";
        }

        public static KeyValuePair<string, string> AddKeyValue(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }

        /// <summary>
        /// 购买会员
        /// </summary>
        /// <param name="category">会员类型</param>
        /// <param name="amount">金额（分）</param>
        /// <param name="unit">币种</param>
        /// <param name="channel">渠道</param>
        /// <param name="orderNo">订单号</param>
        /// <param name="suc">是否成功</param>
        public static void Report_VipBuy(PrivilegeCategory category, int amount, string unit, string channel, string orderNo, bool suc = true)
        {
            TorlaVexHelp.ReportPurchase((PurchaseCategory)PrivilegeCategoryHelper.GetVipLength(category), amount, unit, channel, orderNo, suc, purchaseSource);
        }
    }
}
