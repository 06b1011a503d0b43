/*
 * Code-behind for the default QR-code login window that CreateQrcodeWindow builds when no window
 * type is registered; it only loads its XAML.
 */
using TorlaVex.Account.Model;
using TorlaVex.Account.Utility;
using TorlaVex.ServerCommunicate.JsonModel;
using System.Windows;
using System.Windows.Controls;

namespace TorlaVex.Account
{
    /// <summary>
    /// The logic for QrcodeWindow.xaml
    /// </summary>
    public partial class QrcodeWindow : Window
    {
        public QrcodeWindow()
        {
            InitializeComponent();
        }
    }
}
