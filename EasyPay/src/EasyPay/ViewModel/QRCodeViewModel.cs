/*
 * The view model the QRCode view binds; the view shows nothing of its own yet.
 */
using GalaSoft.MvvmLight;

namespace EasyPay.ViewModel
{
    public class QRCodeViewModel : ViewModelBase
    {
    }
}
