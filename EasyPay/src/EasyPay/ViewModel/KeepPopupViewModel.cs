/*
 * The view model of the retention popup UserBuyVipViewModel.OnClose opens: the first plan and the
 * payment already requested for it (SelectedItemPayResult), whose QR code the popup shows.
 */
using EasyPay.Model;
using EasyPay.Utils;
using GalaSoft.MvvmLight.Command;
using System.Windows.Media.Imaging;

namespace EasyPay.ViewModel
{
    public class KeepPopupViewModel : VipBaseViewModel
    {
        private PayResult selectedItemPayResult;
        public PayResult SelectedItemPayResult
        {
            get { return selectedItemPayResult; }
            set
            {
                Set(ref selectedItemPayResult, value);
                RaisePropertyChanged("QRCode");
            }
        }

        public BitmapImage QRCode
        {
            get { return SelectedItemPayResult != null && SelectedItemPayResult.IsSuccess ? QRCodeHelper.Code(SelectedItemPayResult.SuccessMessage, 5, 8) : null; }
        }

        public RelayCommand CloseCommand { get; set; }

        public KeepPopupViewModel()
        {
            CloseCommand = new RelayCommand(() =>
            {
                Result = false;
                CloseAction?.Invoke();
            });
        }
    }
}
