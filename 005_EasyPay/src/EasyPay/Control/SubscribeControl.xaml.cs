/*
 * Code-behind for a user control whose content comes entirely from its XAML; the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyPay.Control
{
    /// <summary>
    /// SubscribeControl.xaml 的交互逻辑
    /// </summary>
    public partial class SubscribeControl : UserControl
    {
        public SubscribeControl()
        {
            InitializeComponent();
        }
    }
}
