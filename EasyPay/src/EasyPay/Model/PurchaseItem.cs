/*
 * One plan as the purchase page shows it. Items order by the number in DisplayPrice, so Max()
 * gives the dearest plan.
 */
using System;
using GalaSoft.MvvmLight;

namespace EasyPay.Model
{
    /// <summary>
    /// Ordering looks only at DisplayPrice; Price, RealPrice and Discount play no part in it.
    /// </summary>
    public class PurchaseItem : ObservableObject, IComparable<PurchaseItem>, IComparable
    {
        private string price;
        /// <summary>
        /// 原价文本 (e.g. "¥88")
        /// </summary>
        public string Price { get => price; set => Set(ref price, value); }

        private string realPrice;
        /// <summary>
        /// 优惠后价格
        /// </summary>
        public string RealPrice { get => realPrice; set => Set(ref realPrice, value); }

        private string displayPrice;
        public string DisplayPrice { get => displayPrice; set => Set(ref displayPrice, value); }

        private string discount;
        public string Discount { get => discount; set => Set(ref discount, value); }

        private string name;
        public string Name { get => name; set => Set(ref name, value); }

        /// <summary>
        /// These four are plain properties and raise no PropertyChanged, so a binding does not see
        /// later changes to them.
        /// </summary>
        public string StoreID { get; set; }
        public string Key { get; set; }
        public int? VIPType { get; set; }
        /// <summary>
        /// 企业版人数上限
        /// </summary>
        public int LimitedNumber { get; set; }

        private bool isRecommand;
        public bool IsRecommand { get => isRecommand; set => Set(ref isRecommand, value); }

        /// <summary>
        /// Takes the first number in each DisplayPrice. Example: "¥68.5/月" gives 68.5 and "¥128"
        /// gives 128, so the result is negative and 68.5 sorts first. Text with no number, or null,
        /// counts as 0. A null other ranks below every item.
        /// </summary>
        public int CompareTo(PurchaseItem other)
        {
            if (other == null)
            {
                return 1;
            }
            return CommonLibrary.Tools.Utils.GetDoubleFromString(DisplayPrice).CompareTo(CommonLibrary.Tools.Utils.GetDoubleFromString(other.DisplayPrice));
        }

        /// <summary>
        /// An object that is not a PurchaseItem becomes null through "as", so this item compares as
        /// greater (returns 1).
        /// </summary>
        public int CompareTo(object obj) => CompareTo(obj as PurchaseItem);
    }
}
