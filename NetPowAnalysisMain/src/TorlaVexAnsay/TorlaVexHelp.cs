/*
 * Entry points that turn application actions into analytics messages. Each asks
 * NetPowParamFactory.Instance to build a NetPowAnalysisParamModel and passes it to
 * PostClient.Instance.Post, which queues it for background upload. Most methods swallow exceptions
 * so reporting does not disturb the caller; LoginStatueReport does not.
 */
using NetPowAnalysisMain.MsgModels;
using NetPowAnalysisMain.Utils;
using Newtonsoft.Json;
using System;
using System.Management;
using static NetPowAnalysisMain.MsgModels.PurchaseEventParamModel;

namespace NetPowAnalysisMain.TorlaVexAnsay
{
    public class TorlaVexHelp
    {
        private static TorlaVexHelp instance;
        /// <summary>
        /// Lazily created on first access; the instance methods keep no state of their own.
        /// </summary>
        public static TorlaVexHelp Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TorlaVexHelp();
                }
                return instance;
            }
        }
        //安装欢迎页上报事件  -pdf
        public static void SendInstallReport(string installTime)
        {
            try
            {
                var modelSuc = NetPowParamFactory.Instance.SendInstall_CustomEventProperty("安装过程", "安装成功","");
                PostClient.Instance.Post(modelSuc);
                var modelCl = NetPowParamFactory.Instance.SendInstall_CustomEventProperty("安装过程", "点击启动按钮", "");
                PostClient.Instance.Post(modelCl);
                var modelIn = NetPowParamFactory.Instance.SendInstall_CustomEventProperty("安装过程", "成功启动软件", "");
                PostClient.Instance.Post(modelIn);
                var modelCb = NetPowParamFactory.Instance.SendInstall_CustomEventProperty("np_callback_event", "", installTime);
                PostClient.Instance.Post(modelCb);
            }
            catch (Exception e)
            {

               
            }

        }
        /// <summary>
        /// 埋点-按钮点击事件
        /// </summary>
        /// <param name="actionType">事件</param>
        /// <param name="status">状态</param>
        /// <param name="failReason">失败原因</param>
        public void SendCustonPointsByButton(string actionType, string status, string failReason = "")
        {
            if (string.IsNullOrEmpty(actionType))
            {
                return;
            }
            try
            {
                var model = NetPowParamFactory.Instance.GetModelByNewCustomEventProperty("按钮点击事件", actionType, "", status, failReason);
                PostClient.Instance.Post(model);
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Same argument placement as SendCustonPointsByButton, but the caller supplies the event
        /// name.
        /// </summary>
        public void SendCustonPoints(string eventName,string actionType, string status, string failReason = "")
        {
            if (string.IsNullOrEmpty(actionType))
            {
                return;
            }
            try
            {
                var model = NetPowParamFactory.Instance.GetModelByNewCustomEventProperty(eventName, actionType, "", status, failReason);
                PostClient.Instance.Post(model);
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Has no try/catch, so an exception from the factory reaches the caller. statue defaults
        /// to "0".
        /// </summary>
        public static void LoginStatueReport(string eventLocation, string statue ="0")
        {
            string Location = "登录状态";
            var model = NetPowParamFactory.Instance.GetModelByLoginEventProperty(Location, eventLocation, statue);
            PostClient.Instance.Post(model);
        }
        /// <summary>
        /// A null purchaseSource becomes "直接购买". Calls made before NetPowParamFactory.IsInitialized
        /// is true are dropped, not deferred.
        /// </summary>
        public static void ReportPurchase(PurchaseCategory category, int amount, string unit, string channel,
                                          string orderNo, bool suc,string purchaseSource, string purchaseContent="")
        {
            try
            {
                if (purchaseSource == null)
                {
                    //会有一些特殊的订阅是在店铺里面购买的。除此之外便是普通购买，来源为直接购买
                    purchaseSource = "直接购买";
                }
                if (!NetPowParamFactory.IsInitialized)
                {
                    return;
                }
                var model = NetPowParamFactory.Instance.GetModelByPurchase(category, amount, unit, channel, orderNo, suc, purchaseSource, purchaseContent);

                PostClient.Instance.Post(model);
            }
            catch (Exception e)
            {

                
            }

        }

        /// <summary>
        /// Does nothing for an empty eventName. The other strings are passed to
        /// GetModelByNewCustomEventProperty in the same order.
        /// </summary>
        public static void SendFunctionCustonPointsReport(string eventName,string Location = "", string ActionType = "", string EventStatus = "",string FailReason="")
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }
            try
            {
                var model = NetPowParamFactory.Instance.GetModelByNewCustomEventProperty(eventName, Location, ActionType, EventStatus, FailReason);
                PostClient.Instance.Post(model);
            }
            catch (Exception e)
            {

            }
        }
    }
}
