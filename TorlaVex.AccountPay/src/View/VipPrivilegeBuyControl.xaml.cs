/*
 * Purchase dialog shared by the IsPutPlatform and Is360IntermodalPack channels, opened by
 * PayHelper.ShowVipView. The constructor preselects wechatPayBtn once InitializeComponent has
 * created it. The press handler records a start point, the move handler shifts the control's
 * Margin by the pointer's offset, and the release handler stops tracking. LoadedCommand runs on
 * load, and a plan picked by the user runs PriceSelectionChangeCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorlaVex.AccountPay.ViewModel;
using TorlaVex.Common.Enums;
using TorlaVex.Config;
using TorlaVex.Payment;
using TorlaVex.Payment.Model;
using TorlaVex.AnalysisReport;
using Hc = HandyControl.Controls;
using TorlaVex.Tool.Utils;
using System.Windows.Navigation;

namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// VipPrivilegeBuyControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipPrivilegeBuyControl : UserControl
    {
        public VipPrivilegeBuyControl()
        {
            InitializeComponent();
            Loaded += (s, e) => ((VipViewModelBase)DataContext).LoadedCommand.Execute(null);
            // This must follow InitializeComponent, which creates the button; checking it makes it
            // the default over aliPayBtn, because the two radio buttons share payGrid as their
            // parent.
            wechatPayBtn.IsChecked = true;
        }
        #region 拖动窗口
        /// <summary>
        /// True between a left-button press and its release; the move handler ignores pointer
        /// motion at any other time.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Pointer position relative to this control, taken at the last press or at the last
        /// processed move.
        /// </summary>
        private Point startPoint;

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Only a pick by the user rebuilds the code; the preselection made while loading does not.
        /// </summary>
        private void productsListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (productsListbox.IsKeyboardFocusWithin)
            {
                ((VipViewModelBase)DataContext).PriceSelectionChangeCommand.Execute(null);
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                isDragging = true;
                startPoint = e.GetPosition(this.Parent as IInputElement);
            }
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                // Positions are in the parent's coordinates, which moving this control does not
                // shift. Worked example: with a start of (10,10) and the pointer now at (15,12), the
                // offset is (5,2), so Margin left and top grow by 5 and 2 while right and bottom
                // become 0; the end point then becomes the new start, so the next move adds only
                // its own change.
                Point endPoint = e.GetPosition(this.Parent as IInputElement);
                double offsetX = endPoint.X - startPoint.X;
                double offsetY = endPoint.Y - startPoint.Y;

                // 使用Margin属性来移动用户控件
                this.Margin = new Thickness(this.Margin.Left + offsetX, this.Margin.Top + offsetY, 0, 0);

                startPoint = endPoint;
            }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                isDragging = false;

            }
        }
        #endregion
    }
}
