/*
 * Purchase view model that supplies an empty id array and keeps each item's own amounts when
 * repricing, so it adds no prices of its own.
 */
using TorlaVex.Payment.Model;

namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// 微软会员购买页面
    /// </summary>
    class MicrosoftVipViewModel : VipViewModelBase
    {
        protected override string[] GetItemPriceById()
        {
            return new string[] {};
        }

        protected override Model.PurchaseItem RepricingVIPProduct(PrivilegeItem privilegeItem)
        {
            return base.RepricingVIPProduct(privilegeItem);
        }


        public MicrosoftVipViewModel()
        {
        }
    }
}
