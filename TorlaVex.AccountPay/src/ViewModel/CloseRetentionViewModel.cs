/*
 * Runs a limited-time offer screen that lists a single plan with fixed prices and shows a live
 * countdown to the end of the day. A static DispatcherTimer fires every 41 ms. Each tick
 * recomputes the time left until 23:59:59 today and splits it into four formatted strings that the
 * view binds to. Each string raises PropertyChanged only when its text changes, so most ticks
 * refresh only the fastest-changing field.
 */
using TorlaVex.Common.Enums;
using TorlaVex.Payment.Model;
using System;
using System.Windows.Threading;
namespace TorlaVex.AccountPay.ViewModel
{
    public class CloseRetentionViewModel : VipViewModelBase
    {
        /// <summary>
        /// Static, so every instance of this class shares one timer. Each constructor adds its own
        /// Tick handler, and all attached handlers run on every tick. 41 ms gives roughly 24
        /// updates a second, fast enough for the millisecond digits to appear to roll.
        /// </summary>
        private static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromMilliseconds(41)
        };

        /// <summary>
        /// The four countdown fields start at "0" and hold already-formatted digits. What each one
        /// means depends on which branch CaculateTime takes.
        /// </summary>
        private string _firstNum = "0";
        private string _secondNum = "0";
        private string _thirdNum = "0";
        private string _fourthNum = "0";

        /// <summary>
        /// Subscribes before starting, so the first tick after construction already reaches this
        /// instance.
        /// </summary>
        public CloseRetentionViewModel()
        {
            _dispatcherTimer.Tick += DispatcherTimer_Tick;
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// The id array for this screen holds one entry, while VipPrivilegeViewModel lists three.
        /// </summary>
        protected override string[] GetItemPriceById()
        {
            return new string[]
            {
                "0612"
            };
        }

        /// <summary>
        /// Maps a privilege to a PurchaseItem with hard-coded prices chosen by category. Unit,
        /// description, FunctionId (as StoreID) and category are copied from the input, and the
        /// name comes from PayHelper.SetVIPProductName.
        /// </summary>
        protected override Model.PurchaseItem RepricingVIPProduct(PrivilegeItem privilegeItem)
        {
            string name = PayHelper.SetVIPProductName(privilegeItem);
            switch (privilegeItem.Category)
            {
                case PrivilegeCategory.CommonVip:
                    return new Model.PurchaseItem
                    {
                        Discount = 0,
                        OriginalPrivilegeItem = privilegeItem,
                        Price = 19,
                        Unit = privilegeItem.Unit,
                        RealPrice = "19",
                        DisplayPrice = "19",
                        Name = name,
                        Description = privilegeItem.Description,
                        StoreID = privilegeItem.FunctionId,
                        VIPType = privilegeItem.Category
                    };
                case PrivilegeCategory.MonthlyVip:
                    return new Model.PurchaseItem
                    {
                        Discount = 0,
                        OriginalPrivilegeItem = privilegeItem,
                        Price = 50,
                        Unit = privilegeItem.Unit,
                        RealPrice = "50",
                        DisplayPrice = "50",
                        Name = name,
                        Description = privilegeItem.Description,
                        StoreID = privilegeItem.FunctionId,
                        VIPType = privilegeItem.Category
                    };
                // Quarterly is the only fixed case with a discount: Price and DisplayPrice stay
                // 79, RealPrice is "49" and Discount is 20. The matching case in
                // VipPrivilegeViewModel uses "59".
                case PrivilegeCategory.QuarterlyVip:
                    return new Model.PurchaseItem
                    {
                        Discount = 20,
                        OriginalPrivilegeItem = privilegeItem,
                        Price = 79,
                        Unit = privilegeItem.Unit,
                        RealPrice = "49",
                        DisplayPrice = "79",
                        Name = name,
                        Description = privilegeItem.Description,
                        StoreID = privilegeItem.FunctionId,
                        VIPType = privilegeItem.Category
                    };
                // Other categories keep the amounts from the privilege item. Price adds
                // OriginalPrice and DiscountPrice, so 30 and 10 give 40. RealPrice is
                // OriginalPrice as text and DisplayPrice is FormatterPrice as text.
                default:
                    return new Model.PurchaseItem
                    {
                        Discount = 0,
                        OriginalPrivilegeItem = privilegeItem,
                        Price = privilegeItem.OriginalPrice + privilegeItem.DiscountPrice,
                        Unit = privilegeItem.Unit,
                        RealPrice = privilegeItem.OriginalPrice.ToString(),
                        DisplayPrice = privilegeItem.FormatterPrice.ToString(),
                        Name = name,
                        Description = privilegeItem.Description,
                        StoreID = privilegeItem.FunctionId,
                        VIPType = privilegeItem.Category
                    };
            }
        }
        /// <summary>
        /// Each of the four properties skips assignment and notification when the new text equals
        /// the current one, so unchanged digits cause no rebinding on a tick.
        /// </summary>
        public string FirstNum
        {
            get { return _firstNum; }
            set
            {
                if (_firstNum != value)
                {
                    _firstNum = value;
                    RaisePropertyChanged(nameof(FirstNum));
                }
            }
        }
        public string SecondNum
        {
            get { return _secondNum; }
            set
            {
                if (_secondNum != value)
                {
                    _secondNum = value;
                    RaisePropertyChanged(nameof(SecondNum));
                }
            }
        }
        public string ThirdNum
        {
            get { return _thirdNum; }
            set
            {
                if (_thirdNum != value)
                {
                    _thirdNum = value;
                    RaisePropertyChanged(nameof(ThirdNum));
                }
            }
        }
        public string FourthNum
        {
            get { return _fourthNum; }
            set
            {
                if (_fourthNum != value)
                {
                    _fourthNum = value;
                    RaisePropertyChanged(nameof(FourthNum));
                }
            }
        }
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            CaculateTime();
        }
        private void CaculateTime()
        {
            // The target is one second before midnight today, not midnight itself. At 22:30:15.200
            // the span is 1:29:43.800.
            DateTime dt1 = DateTime.Today.Add(new TimeSpan(23, 59, 59));
            DateTime dt2 = DateTime.Now;
            TimeSpan ts = dt1 - dt2;
            int day = ts.Days;
            int h = ts.Hours;
            int m = ts.Minutes;
            int s = ts.Seconds;
            int ms = ts.Milliseconds;
            // With fewer than two days left, whole days are folded into hours so the first field
            // can exceed 24, and the last field shows three-digit milliseconds. The example above
            // gives "01", "29", "43", "800".
            if (day < 2)
            {
                h += day * 24;
                FirstNum = $"{h:D2}";
                SecondNum = $"{m:D2}";
                ThirdNum = $"{s:D2}";
                FourthNum = $"{ms:D3}";
            }
            else
            {
                // With two or more days left, the fields shift to days, hours, minutes and
                // seconds, each shown as two digits.
                FirstNum = $"{day:D2}";
                SecondNum = $"{h:D2}";
                ThirdNum = $"{m:D2}";
                FourthNum = $"{s:D2}";
            }
        }
    }
}
