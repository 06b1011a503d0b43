/*
 * Code-behind for the user info view, whose about-us link closes the view before opening the
 * about-us page.
 */
using EasyPay.Control;
using EasyPay.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EasyPay.View
{
    /// <summary>
    /// UserInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfo : UserControl
    {
        public UserInfo()
        {
            InitializeComponent();
            
        }

        private void TbAboutUs_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closing runs first through IbClose's bound command, so this relies on that command
            // being set.
            IbClose.Command.Execute(null);
            UserAccountHelper.DefaultAccount.JumpToAboutUs();
        }
    }
}
