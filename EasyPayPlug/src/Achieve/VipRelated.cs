/*
 * Opens the payment library's purchase view and VIP-info view. The only instance shown is created
 * by AccountHelper's static constructor.
 */
using EasyPay;
using EasyPayPlug.Constant;
using EasyPayPlug.Interface;

namespace EasyPayPlug.Achieve
{
    class VipRelated : IVipRelated
    {
        public void ShowPurchaseView()
        {
            // This flag is false when nobody is logged in.
            UserAccountHelper.DefaultAccount.ShowPurchaseView(LoginPortal.HomePage, (UserAccountHelper.DefaultAccount.User != null && UserAccountHelper.DefaultAccount.User.IsForeverVIP), "首页进入", "MainWindow");
        }

        public void ShowVipInfoView()
        {
            UserAccountHelper.DefaultAccount.ShowVipInfo();
        }
    }
}
