/*
 * Defines how long a coupon stays valid: either a span counted from when it is claimed or a fixed
 * time. The spans are listed as CouponsPeriod values, whose Description attributes give the
 * display text.
 */
using CouponsMg.Coupons;
using System.ComponentModel;

namespace CouponsMg.Coupons
{
    /// <summary>
    /// 优惠券时效类型
    /// </summary>
    public enum CouponDeadlineType
    {
        /// <summary>
        /// 优惠券领取后固定天数
        /// </summary>
        SpecifyDate,

        /// <summary>
        /// 固定时间
        /// </summary>
        FixedTime
    }

    /// <summary>
    /// 优惠券领取后的时间类别
    /// </summary>
    public enum CouponsPeriod
    {
        /// <summary>
        /// Each numeric value is the span in hours, so days are multiples of 24; for example
        /// ThreeDays is 3 × 24 = 72.
        /// </summary>
        [Description("1小时")]
        OneHour = 1,
        [Description("2小时")]
        TwoHours = 2,
        [Description("3小时")]
        ThreeHours = 3,
        [Description("4小时")]
        FourHours = 4,
        [Description("5小时")]
        FiveHours = 5,
        [Description("6小时")]
        SixHours = 6,
        [Description("8小时")]
        EightHours = 8,
        [Description("10小时")]
        TenHours = 10,
        [Description("12小时")]
        TwelveHours = 12,
        [Description("1天")]
        OneDay = 24,
        [Description("2天")]
        TwoDays = 48,
        [Description("3天")]
        ThreeDays = 72,
        [Description("5天")]
        FiveDays = 120,
        [Description("7天")]
        SevenDays = 168,
        [Description("14天")]
        FourteenDays = 336,
        /// <summary>
        /// Months count as 30 days: OneMonth is 30 × 24 = 720, and OneYear is 12 × 720 = 8640,
        /// which is 360 days.
        /// </summary>
        [Description("1个月")]
        OneMonth = 720,
        [Description("3个月")]
        ThreeMonths = 2160,
        [Description("6个月")]
        SixMounths = 4320,
        [Description("1年")]
        OneYear = 8640
    }
}
