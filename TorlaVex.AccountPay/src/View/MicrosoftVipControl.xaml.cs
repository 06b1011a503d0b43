/*
 * Purchase dialog for the DataServicesPlatform.microsoft channel, opened by PayHelper.ShowVipView
 * in the requested owner container; the code-behind loads its text blocks and product list from
 * XAML and runs LoadedCommand on load.
 */
using System.Windows;
using System.Windows.Controls;
using TorlaVex.AccountPay.ViewModel;
using TorlaVex.Common.Enums;
using TorlaVex.Config;
using TorlaVex.Payment;
using TorlaVex.Payment.Model;
using TorlaVex.AnalysisReport;
using Hc = HandyControl.Controls;
using TorlaVex.Tool.Utils;


namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// MicrosoftVipControl.xaml 的交互逻辑
    /// </summary>
    public partial class MicrosoftVipControl : UserControl
    {
        public MicrosoftVipControl()
        {
            InitializeComponent();
            Loaded += (s, e) => ((VipViewModelBase)DataContext).LoadedCommand.Execute(null);
        }

   
    }
}
