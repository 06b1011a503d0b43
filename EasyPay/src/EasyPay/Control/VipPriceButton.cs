/*
 * A price option whose template must contain a RadioButton named PART_RB and a Label named
 * PART_LB. IsChecked and the inner radio button are kept in step both ways: a property change is
 * pushed into the radio button, its Checked and Unchecked events write back to the property, and a
 * mouse press on the label checks both. Price, ItemName, Recommand and IsShowTag are only stored
 * for the template to bind.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace EasyPay.Control
{
    /// <summary>
    /// VipPriceButton.xaml 的交互逻辑
    /// </summary>
    public partial class VipPriceButton : System.Windows.Controls.Control
    {
        RadioButton partRB = null;
        Label partLB = null;

        public static readonly DependencyProperty IsShowTagProperty = DependencyProperty.Register("IsShowTag", typeof(bool), typeof(VipPriceButton), new PropertyMetadata(false));
        public bool IsShowTag
        {
            get { return (bool)GetValue(IsShowTagProperty); }
            set { SetValue(IsShowTagProperty, value); }
        }





        public static readonly DependencyProperty PriceProperty = DependencyProperty.Register("Price", typeof(string), typeof(VipPriceButton), new PropertyMetadata(string.Empty));
        public string Price
        {
            get { return (string)GetValue(PriceProperty); }
            set { SetValue(PriceProperty, value); }
        }

        public static readonly DependencyProperty ItemNameProperty = DependencyProperty.Register("ItemName", typeof(string), typeof(VipPriceButton), new PropertyMetadata(string.Empty));
        public string ItemName
        {
            get { return (string)GetValue(ItemNameProperty); }
            set { SetValue(ItemNameProperty, value); }
        }

        public static readonly DependencyProperty RecommandProperty = DependencyProperty.Register("Recommand", typeof(string), typeof(VipPriceButton), new PropertyMetadata(string.Empty));
        public string Recommand
        {
            get { return (string)GetValue(RecommandProperty); }
            set { SetValue(RecommandProperty, value); }
        }


        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(VipPriceButton), new PropertyMetadata(false, OnPropertyChangedCallback));
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Runs on every IsChecked change, including changes from bindings and from the handlers
        /// below. Before the template is applied partRB is null and nothing happens, and
        /// OnApplyTemplate copies the value across later.
        /// </summary>
        public static void OnPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VipPriceButton ui = d as VipPriceButton;
            if (ui != null && ui.partRB != null)
            {
                ui.partRB.IsChecked = ui.IsChecked;
            }
        }

        public VipPriceButton()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If a part is missing, its lookup gives null and the subscriptions below throw, so
            // the template must supply both parts with these exact types.
            partRB = (RadioButton)this.Template.FindName("PART_RB", this);
            partLB = (Label)this.Template.FindName("PART_LB", this);

            partRB.Checked += PartRB_Checked;
            partRB.Unchecked += PartRB_Unchecked;
            partLB.MouseDown += PartLB_MouseDown;
            partRB.IsChecked = IsChecked;
        }

        /// <summary>
        /// Only moves the option from unchecked to checked, so pressing the label of an already
        /// checked option leaves it checked. Setting partRB raises Checked, which already sets
        /// IsChecked, so the next assignment finds the value in place.
        /// </summary>
        private void PartLB_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsChecked)
            {
                partRB.IsChecked = true;
                IsChecked = true;
            }
        }

        /// <summary>
        /// Whatever clears the inner radio button clears IsChecked as well, including another radio
        /// button of its group being checked.
        /// </summary>
        private void PartRB_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsChecked)
            {
                IsChecked = false;


            }
        }

        private void PartRB_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsChecked)
            {
                IsChecked = true;
            }
        }
    }
}
