/*
 * Lazily created singleton that fetches plan data from PaymentManager and opens the membership
 * purchase, usage-limit prompt and exit-retention dialogs. Which purchase dialog opens depends on
 * the channel flags of AccountHelper.Instance, so reading them also triggers that helper's
 * one-time setup. InitVersion has to run before the first PayHelper is constructed, since the
 * constructor hands the stored AppVersion to PaymentManager.Initialize.
 */
using TorlaVex.Account.Model;
using TorlaVex.AccountPay.View;
using TorlaVex.AccountPay.ViewModel;
using TorlaVex.AnalysisReport;
using TorlaVex.Common.Enums;
using TorlaVex.Config;
using TorlaVex.Payment;
using TorlaVex.Payment.Model;
using TorlaVex.Tool.Enums;
using CamoryUI;
using HandyControl.Tools.Extension;

using System.Threading.Tasks;
using Hc = HandyControl.Controls;

namespace TorlaVex.AccountPay
{
    public class PayHelper : UIVm
    {
        private static PayHelper instance;
        static object lockObject = new object();
        private static string AppVersion;
        /// <summary>
        /// The privacy / service agreement page the purchase screens link to; the host may set it.
        /// </summary>
        public static string PrivacyUrl = "https://www.apps.example/privacy";
        public static PayHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new PayHelper();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// The constructor is public, so instances can be created apart from Instance, and each
        /// construction calls PaymentManager.Initialize again with the current AppVersion.
        /// </summary>
        public PayHelper()
        {


            PaymentManager.Initialize(AccountConfig.AliAppId, AccountConfig.PackageName, AccountConfig.AuthKey,
                AccountConfig.EvritraMchId, AccountConfig.EvritraAppId,
                AccountConfig.EvritraPrivateKey, AppVersion);

        }

        //获取网络中的子会员功能配置信息
        public async Task<PrivilegeItem[]> GetPrivileges()
        {
            // Requests the privilege items for exactly these three fixed codes and returns
            // PaymentManager's array unchanged.
            return await PaymentManager.Instance.GetPrivileges(new[] { "0610", "0611", "0612" });
        }

        public static void InitVersion(string appVersion)
        {
            AppVersion = appVersion;
        }

        //设置会员名称
        public static string SetVIPProductName(PrivilegeItem item)
        {
            // Maps the plan length to its display label. None and EasyGoForever share the
            // permanent label, and any category not listed returns the empty string. For example,
            // an item whose Category is _3month yields the quarterly label.
            var productName = string.Empty;

            switch (item.Category)
            {
                case PrivilegeCategory._1week:
                    productName = "周会员";
                    break;

                case PrivilegeCategory._1month:
                    productName = "月度会员";
                    break;

                case PrivilegeCategory._3month:
                    productName = "季度会员";
                    break;

                case PrivilegeCategory._12month:
                    productName = "年度会员";
                    break;

                case PrivilegeCategory.None:
                case PrivilegeCategory.EasyGoForever:
                    productName = "永久会员";
                    break;
            }

            return productName;
        }

        /// <summary>
        /// Analytics is reported before the channel check, so a channel matching none of the three
        /// branches records the open but shows no dialog. IsPutPlatform and Is360IntermodalPack
        /// share VipPrivilegeBuyControl, and OwnerWindow names the dialog container.
        /// </summary>
        public async void ShowVipView(string source, string OwnerWindow = "Main")
        {
            AnalysisReportHelper.Report_OpenVipPage(source);
            if (AccountHelper.Instance.IsEvritraIntermodalPack)
            {
                await Hc.Dialog.Show<LyVipPrivilegeControl>(OwnerWindow).GetResultAsync<bool>();

            }
            else if (AccountHelper.Instance.IsPutPlatform || AccountHelper.Instance.Is360IntermodalPack)
            {
                await Hc.Dialog.Show<VipPrivilegeBuyControl>(OwnerWindow).GetResultAsync<bool>();

            }
            else if (AccountHelper.Instance.IsMicrosoft)
            {
                await Hc.Dialog.Show<MicrosoftVipControl>(OwnerWindow).GetResultAsync<bool>();
             
            }
        }

        /// <summary>
        /// 弹出Vip限制提示窗
        /// </summary>
        /// <param name="source">弹出地方</param>
        /// <param name="limitedRenson">限制原因</param>
        public async void ShowPopUpView(string source, LimitedRensonEnum limitedRenson, string OwnerWindow = "Main")
        {
            AnalysisReportHelper.Report_CustomEvent("弹出Vip限制窗", AnalysisReportHelper.AddKeyValue("Location", source));
            // Stays empty for any LimitedRensonEnum value other than the two handled, so the view
            // model then receives an empty VipReason; both texts are looked up by key through
            // CUI.GetLang.
            string Reason = string.Empty;

            switch (limitedRenson)
            {
                case LimitedRensonEnum.ToolTime:
                    Reason = CUI.GetLang("FreeTimeEx");
                    break;
                case LimitedRensonEnum.ToolvipSmooth:
                    Reason = CUI.GetLang("NeedVip");
                    break;
            }
            // Initialize sets VipReason, OpenVipSource and OwnerWindow on the PopUpPromptViewModel
            // before the dialog's bool result is awaited; that result is ignored.
            await Hc.Dialog.Show<PopUpPromptUserControl>(OwnerWindow).Initialize<PopUpPromptViewModel>(v =>
            {
                v.VipReason = Reason;
                v.OpenVipSource = source;
                v.OwnerWindow = OwnerWindow;
            }).GetResultAsync<bool>();
        }

        /// <summary>
        /// Always opens in the "Main" container, unlike the other dialogs here that take an owner
        /// name, and reports nothing to analytics.
        /// </summary>
        public async void ShowCloseRetention()
        {
            await Hc.Dialog.Show<CloseRetentionControl>("Main").GetResultAsync<bool>();
        }
    }
}
