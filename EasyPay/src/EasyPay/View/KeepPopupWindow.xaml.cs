/*
 * Code-behind that only loads the popup's markup and gives it a fresh KeepPopupViewModel as data
 * context, one per instance.
 */
using System.Windows;
using System.Windows.Controls;
using EasyPay.ViewModel;

namespace EasyPay.View
{
    /// <summary>
    /// KeepPopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class KeepPopupWindow : UserControl
    {
        public KeepPopupWindow()
        {
            InitializeComponent();
            this.DataContext = new KeepPopupViewModel();
        }
    }
}
