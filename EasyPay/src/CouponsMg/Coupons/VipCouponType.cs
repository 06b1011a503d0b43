namespace CouponsMg.Coupons
{
    /// <summary>
    /// vip优惠卷类型
    /// </summary>
    public enum VipCouponType
    {
        /// <summary>
        /// 个人vip优惠卷
        /// </summary>
        PersonalVIPCoupon,

        /// <summary>
        /// 企业vip优惠卷
        /// </summary>
        CorporateVIPCoupon
    }
}
