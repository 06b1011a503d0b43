/*
 * Code-behind for the coupon view; the constructor only loads its XAML-defined components.
 */
using System.Windows;

namespace CouponsMg.Views
{
    /// <summary>
    /// CouponsControl.xaml 的交互逻辑
    /// </summary>
    public partial class CouponsControl
    {
        public CouponsControl()
        {
            InitializeComponent();
        }
    }
}
