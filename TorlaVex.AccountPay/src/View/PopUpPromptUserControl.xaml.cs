/*
 * Usage-limit prompt dialog shown by PayHelper.ShowPopUpView, which attaches a
 * PopUpPromptViewModel carrying the reason, source and owner window; the code-behind only loads
 * its XAML.
 */
using TorlaVex.AccountPay.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Hc = HandyControl.Controls;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// PopUpPromptUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PopUpPromptUserControl : UserControl
    {
        public PopUpPromptUserControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
