/*
 * Code-behind for a user control whose content comes entirely from its XAML; the constructor only
 * loads that markup, and its button closes the dialog the control is shown in.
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

        /// <summary>
        /// Closes the HandyControl dialog that BuyVIP shows this control in.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject parent = this;
            while (parent != null && !(parent is HandyControl.Controls.Dialog))
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }
            (parent as HandyControl.Controls.Dialog)?.Close();
        }
    }
}
