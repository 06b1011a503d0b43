/*
 * Code-behind for the VIP purchase view; it binds a new BuyVIPViewModel and opens the subscribe
 * dialog from a button.
 */
using EasyPay.Utils;
using EasyPay.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// BuyVIP.xaml 的交互逻辑
    /// </summary>
    public partial class BuyVIP : UserControl
    {
        public BuyVIP()
        {
            InitializeComponent();
            this.DataContext = new BuyVIPViewModel();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {            
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // HandyControl shows the dialog in the host registered under the BuyVIP token.
            HandyControl.Controls.Dialog.Show(new Control.SubscribeControl(), nameof(BuyVIP));
        }
    }
}
