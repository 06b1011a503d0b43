/*
 * Code-behind that only loads its markup; it sets no data context of its own, so it inherits one.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// OnceBuyControl.xaml 的交互逻辑
    /// </summary>
    public partial class OnceBuyControl : UserControl
    {
        public OnceBuyControl()
        {
            InitializeComponent();
        }
    }
}
