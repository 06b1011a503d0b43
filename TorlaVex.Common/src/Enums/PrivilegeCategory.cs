/*
 * The kind of a price item. Plan lengths are spelled in several ways (_1month / Month /
 * MonthlyVip / Vip, ...); the names of one length share one value. The server's buyCount codes map
 * to and from them through PrivilegeCategoryHelper.
 */
namespace TorlaVex.Common.Enums
{
    public enum PrivilegeCategory
    {
        None = 0,
        _1week = 1,
        _1month = 2,
        Month = _1month,
        MonthlyVip = _1month,
        _3month = 3,
        Quarter = _3month,
        QuarterlyVip = _3month,
        _12month = 4,
        Year = _12month,
        EasyGoForever = 5,
        Life = EasyGoForever,
        CommonVip = 6,
        Vip = _1month,
        ToolAdvanced = _12month,
        ProHD4k = EasyGoForever,
    }

    public static class PrivilegeCategoryHelper
    {
        /// <summary>
        /// Maps the server's buyCount: 7 week, 1 month, 3 quarter, 12 year, 13 forever; anything
        /// else is None.
        /// </summary>
        public static PrivilegeCategory ToPrivilegeCategory(string buyCount)
        {
            switch (buyCount?.Trim())
            {
                case "7": return PrivilegeCategory._1week;
                case "1": return PrivilegeCategory._1month;
                case "3": return PrivilegeCategory._3month;
                case "12": return PrivilegeCategory._12month;
                case "13": return PrivilegeCategory.EasyGoForever;
                default: return PrivilegeCategory.None;
            }
        }

        /// <summary>
        /// The server's buyCount of a plan length: week 7, month 1, quarter 3, year 12, forever 13,
        /// anything else 0 (the 360 order's Vip 1, ToolAdvanced 12, ProHD4k 13). NetPowAnalysisMain's purchase
        /// categories carry the same numbers.
        /// </summary>
        public static int GetVipLength(PrivilegeCategory category)
        {
            switch (category)
            {
                case PrivilegeCategory._1week: return 7;
                case PrivilegeCategory._1month: return 1;
                case PrivilegeCategory._3month: return 3;
                case PrivilegeCategory._12month: return 12;
                case PrivilegeCategory.EasyGoForever: return 13;
                default: return 0;
            }
        }
    }
}
