/*
 * Code-behind for the exit-retention dialog that PayHelper.ShowCloseRetention opens in "Main"; it
 * loads the XAML and runs the view model's LoadedCommand once the control is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using Hc = HandyControl.Controls;
using TorlaVex.AccountPay.ViewModel;
using TorlaVex.AnalysisReport;
using TorlaVex.Tool.Utils;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// CloseRetentionControl.xaml 的交互逻辑
    /// </summary>
    public partial class CloseRetentionControl : UserControl
    {
        public CloseRetentionControl()
        {
            InitializeComponent();
            Loaded += (s, e) => ((VipViewModelBase)DataContext).LoadedCommand.Execute(null);
        }
    }
}
