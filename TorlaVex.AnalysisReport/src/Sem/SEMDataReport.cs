/*
 * Conversion reports for search-engine campaigns (SEM), sent as custom events through NetPowAnalysisMain's
 * TorlaVexHelp. The purchase screens send them only when AccountConfig.IsActive is set.
 */
using NetPowAnalysisMain.TorlaVexAnsay;
using TorlaVex.Tool.Enums;

namespace TorlaVex.AnalysisReport.Sem
{
    public static class SEMDataReport
    {
        /// <summary>
        /// 新用户付费回传
        /// </summary>
        /// <param name="amount">金额（分）</param>
        public static void SendNewUserPaymentMsg(int amount)
        {
            TorlaVexHelp.SendFunctionCustonPointsReport("SEM新用户付费", "", amount.ToString());
        }

        /// <summary>
        /// 转化回传
        /// </summary>
        /// <param name="convertType">转化类型</param>
        /// <param name="status">回传状态</param>
        /// <param name="orderNo">订单号</param>
        public static void SendDownloaderMsg(SemConvertType convertType, bool status, string orderNo)
        {
            TorlaVexHelp.SendFunctionCustonPointsReport("SEM转化回传", convertType.ToString(), orderNo ?? "", status.ToString());
        }
    }
}
