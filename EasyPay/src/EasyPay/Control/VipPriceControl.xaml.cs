/*
 * A price-plan card with no built-in look, whose template must supply a RadioButton named PART_RB
 * and a Label named PART_LB. OnApplyTemplate fetches both parts and hooks their events. The
 * IsChecked dependency property and the radio button's checked state are kept in step both ways:
 * the property callback pushes the value into PART_RB, and PART_RB's Checked and Unchecked
 * handlers write back to IsChecked. Clicking the label also selects the plan. The other dependency
 * properties only carry text and a tag flag for the template to bind to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EasyPay.Control
{
    /// <summary>
    /// VipPriceControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipPriceControl : System.Windows.Controls.Control
    {
        private RadioButton partRB;
        private Label partLB;

        //是否显示标签
        public static readonly DependencyProperty IsShowTagProperty = DependencyProperty.Register("IsShowTag", typeof(bool), typeof(VipPriceControl), new PropertyMetadata(false));

        //价格
        public static readonly DependencyProperty PriceProperty = DependencyProperty.Register("Price", typeof(string), typeof(VipPriceControl), new PropertyMetadata(string.Empty));
        //原价
        public static readonly DependencyProperty OriginalPriceProperty = DependencyProperty.Register("OriginalPrice", typeof(string), typeof(VipPriceControl), new PropertyMetadata(string.Empty));
        //套餐名称
        public static readonly DependencyProperty ItemNameProperty = DependencyProperty.Register("ItemName", typeof(string), typeof(VipPriceControl), new PropertyMetadata(string.Empty));
        //推荐文本
        public static readonly DependencyProperty RecommandProperty = DependencyProperty.Register("Recommand", typeof(string), typeof(VipPriceControl), new PropertyMetadata(string.Empty));
        //是否选中
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(VipPriceControl), new PropertyMetadata(false, OnPropertyChangedCallback));
        public VipPriceControl()
        {
            InitializeComponent();
        }
        /// <summary>是否显示标签</summary>
        public bool IsShowTag
        {
            get => (bool)GetValue(IsShowTagProperty);
            set => SetValue(IsShowTagProperty, value);
        }

        /// <summary>价格</summary>
        public string Price
        {
            get => (string)GetValue(PriceProperty);
            set => SetValue(PriceProperty, value);
        }

        /// <summary>原价</summary>
        public string OriginalPrice
        {
            get => (string)GetValue(OriginalPriceProperty);
            set => SetValue(OriginalPriceProperty, value);
        }

        /// <summary>套餐名称</summary>
        public string ItemName
        {
            get => (string)GetValue(ItemNameProperty);
            set => SetValue(ItemNameProperty, value);
        }

        /// <summary>推荐文本</summary>
        public string Recommand
        {
            get => (string)GetValue(RecommandProperty);
            set => SetValue(RecommandProperty, value);
        }

        /// <summary>是否选中</summary>
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public static void OnPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback can fire before the template is applied, while partRB is still null;
            // that value is copied across later in OnApplyTemplate.
            if (d is VipPriceControl ctrl && ctrl.partRB != null)
            {
                ctrl.partRB.IsChecked = ctrl.IsChecked;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both parts are required, because FindName yields null for a missing part and the
            // event wiring below would then throw.
            this.partRB = (RadioButton)this.Template.FindName("PART_RB", this);
            this.partLB = (Label)this.Template.FindName("PART_LB", this);

            partRB.Checked += PartRB_Checked;
            partRB.Unchecked += PartRB_Unchecked;

            partLB.MouseDown += PartLB_MouseDown;
            // Applies any IsChecked value set before the template existed, which the callback had
            // to skip.
            partRB.IsChecked = IsChecked;
        }

        private void PartLB_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsChecked)
            {
                // Setting the radio button raises its Checked handler, which already sets
                // IsChecked, so the next assignment changes nothing.
                partRB.IsChecked = true;
                IsChecked = true;
            }
        }

        private void PartRB_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsChecked)
            {
                IsChecked = false;
            }
        }

        private void PartRB_Checked(object sender, RoutedEventArgs e)
        {
            // The guards stop the two-way sync from looping: setting IsChecked runs the callback,
            // which sets PART_RB, and the resulting event finds the values already equal.
            if (!IsChecked)
            {
                IsChecked = true;
            }
        }
    }
}
