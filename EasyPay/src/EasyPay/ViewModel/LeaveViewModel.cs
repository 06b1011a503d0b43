/*
 * The view model the leave dialog binds; its check box writes UserAccountHelper.IsDisplayAdvertisement
 * from the code-behind.
 */
using GalaSoft.MvvmLight;

namespace EasyPay.ViewModel
{
    public class LeaveViewModel : ViewModelBase
    {
    }
}
