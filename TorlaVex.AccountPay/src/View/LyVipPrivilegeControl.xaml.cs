/*
 * Purchase dialog for the DataServicesPlatform.evritra channel, opened by PayHelper.ShowVipView;
 * the code-behind loads the layout, runs LoadedCommand on load and handles the privacy hyperlink.
 */
using System.Windows.Controls;
using Hc = HandyControl.Controls;
using TorlaVex.AccountPay.ViewModel;
using TorlaVex.AnalysisReport;
using TorlaVex.Tool.Utils;
using System.Diagnostics;
using System.Windows.Navigation;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// LyVipPrivilegeControl.xaml 的交互逻辑
    /// </summary>
    public partial class LyVipPrivilegeControl : UserControl
    {
        public LyVipPrivilegeControl()
        {
            InitializeComponent();
            Loaded += (s, e) => ((VipViewModelBase)DataContext).LoadedCommand.Execute(null);
        }

        //隐私链接
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Launches the link's absolute URI through the shell, and marking the event handled
            // keeps WPF from also trying to navigate inside the app.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
