/*
 * Runs the main membership purchase screen. It supplies three item ids, reprices known plan
 * categories to fixed amounts, and shows a countdown to the end of the day. Its static
 * DispatcherTimer ticks every 41 ms and writes the remaining time into four bound strings, each of
 * which notifies only when it changes. After closing, if the user is still not a member, it opens
 * the retention offer through PayHelper.ShowCloseRetention.
 */
using System;
using System.Windows.Threading;
using TorlaVex.AccountPay.Model;
using TorlaVex.Common.Enums;
using TorlaVex.Payment.Model;

namespace TorlaVex.AccountPay.ViewModel
{
    internal class VipPrivilegeViewModel : VipViewModelBase
    {
        /// <summary>
        /// One timer per class, separate from the one in CloseRetentionViewModel. Every instance
        /// adds another Tick handler, and all of them run on each tick, about 24 times a second.
        /// </summary>
        private static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromMilliseconds(41)
        };

        private string _firstNum = "0";
        private string _secondNum = "0";
        private string _thirdNum = "0";
        private string _fourthNum = "0";

        public VipPrivilegeViewModel()
        {
            _dispatcherTimer.Tick += DispatcherTimer_Tick;
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// Three ids; the retention screen asks for only the last of them.
        /// </summary>
        protected override string[] GetItemPriceById()
        {
            return new string[]
            {
                "0610",
                "0611",
                "0612"
            };
        }


        /// <summary>
        /// Builds a PurchaseItem with hard-coded prices for the common, monthly and quarterly
        /// categories. Unit, description, FunctionId (as StoreID) and category are copied from the
        /// privilege, and the name comes from PayHelper.SetVIPProductName.
        /// </summary>
        protected override PurchaseItem RepricingVIPProduct(PrivilegeItem privilegeItem)
        {
            string name = PayHelper.SetVIPProductName(privilegeItem);
            switch (privilegeItem.Category)
            {
                case PrivilegeCategory.CommonVip:
                    return new PurchaseItem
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
                    return new PurchaseItem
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
                // Quarterly keeps 79 as Price and DisplayPrice, with RealPrice "59" and Discount
                // 20. The retention screen's RealPrice is "49", 10 lower.
                case PrivilegeCategory.QuarterlyVip:
                    return new PurchaseItem
                    {
                        Discount = 20,
                        OriginalPrivilegeItem = privilegeItem,
                        Price = 79,
                        Unit = privilegeItem.Unit,
                        RealPrice = "59",
                        DisplayPrice = "79",
                        Name = name,
                        Description = privilegeItem.Description,
                        StoreID = privilegeItem.FunctionId,
                        VIPType = privilegeItem.Category
                    };
                // Unlisted categories use the item's own amounts. Price is OriginalPrice plus
                // DiscountPrice, so 30 and 10 give 40. RealPrice is OriginalPrice as text and
                // DisplayPrice is FormatterPrice as text.
                default:
                    return new PurchaseItem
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
        /// The base close runs first with isPay. The retention offer then appears only when the
        /// user leaves without paying and AccountHelper still reports a non-member; a paid close
        /// may come from the polling thread, where no dialog can open.
        /// </summary>
        public override void Close(bool isPay)
        {
            base.Close(isPay);
            if (!isPay && !AccountHelper.Instance.IsVip)
            {
                PayHelper.Instance.ShowCloseRetention();
            }
        }

        /// <summary>
        /// Each countdown property skips assignment and notification when the text is unchanged, so
        /// only digits that actually changed on a tick are re-rendered.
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
            // The target is 23:59:59 today rather than midnight. At 22:30:15.200 the span is
            // 1:29:43.800.
            DateTime dt1 = DateTime.Today.Add(new TimeSpan(23, 59, 59));
            DateTime dt2 = DateTime.Now;
            TimeSpan ts = dt1 - dt2;
            int day = ts.Days;
            int h = ts.Hours;
            int m = ts.Minutes;
            int s = ts.Seconds;
            int ms = ts.Milliseconds;
            // Under two days, days are folded into hours and the last field shows three-digit
            // milliseconds. The example above gives "01", "29", "43", "800".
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
                // At two days or more, the fields become days, hours, minutes and seconds, each
                // shown as two digits.
                FirstNum = $"{day:D2}";
                SecondNum = $"{h:D2}";
                ThirdNum = $"{m:D2}";
                FourthNum = $"{s:D2}";
            }
        }
    }
}
