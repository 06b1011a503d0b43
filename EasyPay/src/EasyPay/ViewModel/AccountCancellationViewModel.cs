/*
 * The view model of the account cancellation dialog. UserInfoViewModel awaits its bool result;
 * Result is true only after a confirmed cancellation.
 */
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using System;

namespace EasyPay.ViewModel
{
    public class AccountCancellationViewModel : IDialogResultable<bool>
    {
        public bool Result { get; set; }
        public Action CloseAction { get; set; }
        public RelayCommand CloseCommand { get; set; }

        public AccountCancellationViewModel()
        {
            CloseCommand = new RelayCommand(() => CloseAction?.Invoke());
        }
    }
}
