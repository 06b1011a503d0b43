/*
 * Code-behind that loads the QR code payment markup and binds it to a new QRCodeViewModel per
 * instance.
 */
using EasyPay.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace EasyPay.View
{
    /// <summary>
    /// QRCode.xaml 的交互逻辑
    /// </summary>
    public partial class QRCode : UserControl
    {
        public QRCode()
        {
            InitializeComponent();
            this.DataContext = new QRCodeViewModel();
        }
    }
}
