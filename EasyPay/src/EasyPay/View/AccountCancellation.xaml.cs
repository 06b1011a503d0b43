/*
 * Code-behind for the account cancellation view: it binds a fresh AccountCancellationViewModel and
 * runs the cancellation step only after the typed confirmation text matches.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EasyPay.Utils;
using EasyPay.ViewModel;

namespace EasyPay.View
{
    /// <summary>
    /// AccountCancellation.xaml 的交互逻辑
    /// </summary>
    public partial class AccountCancellation : UserControl
    {
        public AccountCancellation()
        {
            InitializeComponent();
            this.DataContext = new AccountCancellationViewModel(); 
        }

        private void DoCancellation(object sender, RoutedEventArgs e)
        {
            // The comparison is exact and case-sensitive against the localized text for the
            // current culture; any mismatch does nothing.
            if (tbConfirm.Text == LanguageHelper.GetValue("AccountCancellationContent14"))
            {
                try
                {                 
                    DoCancellation();
                }
                catch (Exception)
                {
                }
            }
        }

        private void DoCancellation()
        {
            // The account's session ends here; the dialog closes with a confirmed result.
            UserAccountHelper.DefaultAccount.UserLogoutAsync();
            var viewModel = (AccountCancellationViewModel)this.DataContext;
            viewModel.Result = true;
            viewModel.CloseAction?.Invoke();
        }
    }
}
