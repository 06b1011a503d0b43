/*
 * Connects the plug-in to the login and payment library and passes its events on. Init sets up the
 * library with a key and a channel chosen for the given platform and with the running assembly's
 * version, then subscribes two handlers to the default account. The login-status handler turns
 * each status change into VIP and login flags for listeners. The purchase handler maps the
 * purchase kind to an analytics category and reports it to two trackers. On a successful purchase
 * it also shows a modal success window and, for the two search platforms, raises the conversion
 * event.
 */
using CommonLibrary.DataServices;
using CommonLibrary.Enums;
using EasyPay;
using EasyPay.Enums;
using EasyPay.View;
using EasyPayPlug.Achieve;
using EasyPayPlug.Constant;
using EasyPayPlug.Interface;
using NetPowAnalysis;
using NetPowAnalysisMain.MsgModels;
using NetPowAnalysisMain.TorlaVexAnsay;
using System;
using System.Reflection;
using System.Windows;
using NetPowAnalysisMain.Utils;

namespace EasyPayPlug
{
    public class AccountHelper
    {

        public static ILoginRelated LoginRelated { get; private set; }
        public static IVipRelated VipRelated { get; private set; }
        public static event Action<bool> LoginStatusChanged;
        public static event Action<bool> VipStatusChanged;

        /// <summary>
        /// 搜索场次购买成功回调
        /// </summary>
        public static event Action<BDConvertType, bool, string> SEMPurchseChange;

        /// <summary>
        /// This runs before any member is first used, so LoginRelated and VipRelated are never
        /// null, even before Init is called.
        /// </summary>
        static AccountHelper()
        {
            LoginRelated = new LoginRelated();
            VipRelated = new VipRelated();

        }
        /// <summary>
        /// 初始化聚合登录，加载的时候要加载一次，相当于启动的时候加载一次
        /// </summary>
        /// <param name="package_name"></param>
        /// <param name="platform"></param>
        /// <param name="firstLaunchTime"></param>
        public static void Init(string package_name, CommonLibrary.Enums.DataServicesPlatform platform, String firstLaunchTime)
        {
            //正式服务器
            string wechat_appid = "YOUR_WECHAT_APPID";
            string wechat_secret = "YOUR_WECHAT_SECRET";
            string alipay_opid = "YOUR_ALIPAY_APPID";
            string key = LoginPaymentRelated.GetKEY(platform);
            string channel = LoginPaymentRelated.ChangedChannelName(platform);
            string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            UserAccountHelper.Initialize(wechat_appid,
                                         wechat_secret,
                                         alipay_opid,
                                         package_name,
                                         key,
                                         channel,
                                         appVersion,
                                         firstLaunchTime,
                                         platform);
            // The handlers are subscribed after Initialize has set up DefaultAccount. Each call to
            // Init adds another subscription, so calling it twice would run each handler twice per
            // event.
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            UserAccountHelper.DefaultAccount.VipPurchased += DefaultAccount_VipPurchased;
        }

        private static void DefaultAccount_CurrentLoginStatusChanged(LoginStatus obj)
        {
            // VipStatusChanged fires on every status change. It is true only when the status is
            // Suc and there is a user whose IsVIP is set, and false in every other case.
            if (obj == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null && UserAccountHelper.DefaultAccount.User.IsVIP)
            {
                VipStatusChanged?.Invoke(true);
            }
            else
            {
                VipStatusChanged?.Invoke(false);
            }
            if (obj == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null)
            {
                LoginStatusChanged?.Invoke(true);
            }
            else
            {
                // No login event is raised for a status other than Suc or Fail while a user
                // object still exists.
                if (obj == LoginStatus.Fail || UserAccountHelper.DefaultAccount.User == null)
                {
                    LoginStatusChanged?.Invoke(false);
                }
            }

            NetPowAnalysis.TrackManager.Instance.IsVip = AccountHelper.LoginRelated.UserInfo?.IsVIP == true;
        }

        // 购买vip成功回调
        private static void DefaultAccount_VipPurchased(int amount, string unit, int kind, string channel, string orderNo, bool suc, string source, bool isRenewal, string purchaseContent)
        {
            // Any kind not listed keeps unknow. For example, kind 1 gives one_month, kind 36 gives
            // three_years and kind 2 stays unknow. The checked values are distinct, so at most one
            // override applies.
            var category = PurchaseEventParamModel.PurchaseCategory.unknow;
            if (kind == -1) category = PurchaseEventParamModel.PurchaseCategory.one_day;
            if (kind == 1) category = PurchaseEventParamModel.PurchaseCategory.one_month;
            if (kind == 3) category = PurchaseEventParamModel.PurchaseCategory.three_month;
            if (kind == 12) category = PurchaseEventParamModel.PurchaseCategory.one_year;
            if (kind == 13) category = PurchaseEventParamModel.PurchaseCategory.permanent;
            if (kind == 36) category = PurchaseEventParamModel.PurchaseCategory.three_years;
            var isVip = LoginRelated.UserInfo.IsVIP;
            var launchDays = UserConfig.Instance.LaunchDays;
            var launchTimes = UserConfig.Instance.LaunchTimes;
            NetPowAnalysis.TrackManager.Instance.VipPurchaseReport(category.ToString(), amount, unit, channel, orderNo, suc, source, purchaseContent);
            NetPowAnalysisMain.TorlaVexAnsay.TorlaVexHelp.ReportPurchase(category, amount, unit, channel, orderNo, suc, source, purchaseContent);
            if (suc)
            {
                VipStatusChanged?.Invoke(true);
                // 如果是成功的购买，弹出支付成功界面
                ShowSuccessInfoWindow();
                // 如果平台为搜索，成功支付后，调用搜索场次购买
                if (UserAccountHelper.CurrentPlatform == DataServicesPlatform.BaiduSEM || UserAccountHelper.CurrentPlatform == DataServicesPlatform.SEMHaoKan)
                {
                    SEMPurchseChange?.Invoke(BDConvertType.Purchase, false, orderNo);
                }
            }
        }

        private static void ShowSuccessInfoWindow()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                SuccessInfoWindow window = new SuccessInfoWindow();
                window.StartCloseTimer("支付成功");
                // Setting the main window as owner keeps the dialog above it.
                window.Owner = System.Windows.Application.Current.MainWindow;
                window.ShowDialog();
            });
        }
    }
}
