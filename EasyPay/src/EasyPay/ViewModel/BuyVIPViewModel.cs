/*
 * The view model BuyVIP binds: the purchase page's UserBuyVipViewModel under the name the view uses.
 */
namespace EasyPay.ViewModel
{
    public class BuyVIPViewModel : UserBuyVipViewModel
    {
    }
}
