/*
 * Defines the coupon kinds, full reduction or discount, with display descriptions, and the
 * campaign kinds an activity can be.
 */
using System.ComponentModel;

namespace CouponsMg.Coupons
{
    /// <summary>
    /// 优惠券类型
    /// </summary>
    public enum CouponsType
    {
        [Description("满减")]
        FullReduction,

        [Description("折扣")]
        Discount
    }

    /// <summary>
    /// 活动类型
    /// </summary>
    public enum ActivityEnum
    {
        Ordinary,
        Double11,
        Double12,
        AnniversaryCelebration
    }
}
