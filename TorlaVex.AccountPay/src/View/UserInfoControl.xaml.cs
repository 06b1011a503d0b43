/*
 * User-info dialog that AccountHelper opens on request or after a member signs in; the code-behind
 * only loads its XAML layout.
 */
using System.Windows.Controls;
using Hc = HandyControl.Controls;
using TorlaVex.AccountPay.ViewModel;
using TorlaVex.AnalysisReport;
using TorlaVex.Tool.Utils;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// UserInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoControl : UserControl
    {
        public UserInfoControl()
        {
            InitializeComponent();
          
        }

    }
}
