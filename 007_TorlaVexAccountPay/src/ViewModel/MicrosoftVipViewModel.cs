/*
 * Purchase view model that supplies an empty id array and returns null from repricing for every
 * item, so it adds no prices of its own.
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
            return null;
        }


        public MicrosoftVipViewModel()
        {
        }
    }
}
