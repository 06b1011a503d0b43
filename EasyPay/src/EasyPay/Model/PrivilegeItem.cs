/*
 * One price plan as the pay server lists it. Items order by their numeric price, then by plan
 * length, so a price list sorts ascending; [Serializable] lets DeepClone copy it.
 */
using System;

namespace EasyPay.Model
{
    [Serializable]
    public class PrivilegeItem : IComparable<PrivilegeItem>, IComparable
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string Price { get; set; }
        public double DigitalPrice { get; set; }
        public string OriginalPrice { get; set; }
        public string Unit { get; set; } = "CNY";
        /// <summary>
        /// 会员类型 (buyCount): 1 month, 3 quarter, 7 week, 12 year, 13 forever, 36 enterprise
        /// </summary>
        public int? VIPType { get; set; }

        public int CompareTo(PrivilegeItem other)
        {
            if (other == null)
            {
                return 1;
            }
            var result = DigitalPrice.CompareTo(other.DigitalPrice);
            return result != 0 ? result : (VIPType ?? 0).CompareTo(other.VIPType ?? 0);
        }

        public int CompareTo(object obj) => CompareTo(obj as PrivilegeItem);
    }
}
