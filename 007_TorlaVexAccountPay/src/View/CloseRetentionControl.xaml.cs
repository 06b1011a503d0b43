/*
 * Code-behind for the exit-retention dialog that PayHelper.ShowCloseRetention opens in "Main"; it
 * only loads the XAML with its two text blocks.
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
        }
    }
}
