/*
 * Code-behind for the login view, binding a new UserLoginViewModel and handling the about-us link.
 */
using EasyPay.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EasyPay.View
{
    /// <summary>
    /// UserLogin.xaml 的交互逻辑
    /// </summary>
    public partial class UserLogin : UserControl
    {
        public UserLogin()
        {
            InitializeComponent();

            this.DataContext = new UserLoginViewModel();

        }

        private void TbAboutUs_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The close action runs only when the view is hosted directly in a Grid whose data
                // context is a UserInfoViewModel; errors are ignored so the jump below still
                // happens.
                if ((this.Parent as Grid) is Grid grid && grid.DataContext != null)
                    ((grid.DataContext as UserInfoViewModel)?.CloseAction)?.Invoke();
            }
            catch (Exception)
            {
            }

            UserAccountHelper.DefaultAccount.JumpToAboutUs();
        }
    }
}
