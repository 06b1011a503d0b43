/*
 * Code-behind for the leave dialog, binding a new LeaveViewModel and copying its check box into a
 * shared flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// LeaveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LeaveWindow : Border
    {
        public LeaveWindow()
        {
            InitializeComponent();
            this.DataContext = new ViewModel.LeaveViewModel();
        }

        /// <summary>
        /// 广告事件(退出时是否再弹出广告支付界面)
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Stored in the static UserAccountHelper flag so other views can read it.
            UserAccountHelper.IsDisplayAdvertisement = (sender as CheckBox).IsChecked.Value;
        }
    }
}
