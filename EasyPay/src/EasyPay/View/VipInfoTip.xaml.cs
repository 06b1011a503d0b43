/*
 * Code-behind for the VIP tip, which shows user info through its own new UserInfoViewModel
 * instance.
 */
using EasyPay.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// VipInfoTip.xaml 的交互逻辑
    /// </summary>
    public partial class VipInfoTip : UserControl
    {
        public VipInfoTip()
        {
            InitializeComponent();
            this.DataContext = new UserInfoViewModel();
        }
    }
}
