/*
 * Purchase view model that requests three item ids and applies no fixed prices of its own: its
 * repricing hook keeps each privilege's own amounts, whatever its category.
 */
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using TorlaVex.AccountPay.Model;
using TorlaVex.AccountPay.View;
using TorlaVex.Account;
using TorlaVex.AnalysisReport;
using TorlaVex.Common;
using TorlaVex.Common.Enums;
using TorlaVex.Config;
using TorlaVex.Payment.Model;
using System.Windows;
using Path = System.IO.Path;

namespace TorlaVex.AccountPay.ViewModel
{
    internal class LyVipPrivilegeViewModel : VipViewModelBase
    {
        /// <summary>
        /// 是否要显示关联号 - 存在官方账号要显示
        /// </summary>
        public bool isShowOfficialAccounts { get; set; } = false;

        /// <summary>
        /// Same three ids as VipPrivilegeViewModel, but without its countdown timer or its
        /// retention step on close.
        /// </summary>
        protected override string[] GetItemPriceById()
        {
            return new string[]
            {
                "0610",
                "0611",
                "0612"
            };
        }
        public LyVipPrivilegeViewModel()
        {

        }

        protected override PurchaseItem RepricingVIPProduct(PrivilegeItem privilegeItem)
        {
            return base.RepricingVIPProduct(privilegeItem);
        }
    }
}
