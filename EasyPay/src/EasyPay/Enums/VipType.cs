using System.ComponentModel;

namespace EasyPay.Enums
{
    /// <summary>
    /// 会员类型
    /// </summary>
    public enum VipType
    {
        /// <summary>
        /// 100平台企业年度会员
        /// </summary>
        [Description("企业年度会员")]
        EnterpriseYearVip_100Platform,

        /// <summary>
        /// 50平台企业年度会员
        /// </summary>
        [Description("企业年度会员")]
        EnterpriseYearVip_50Platform,

        /// <summary>
        /// 30平台企业年度会员
        /// </summary>
        [Description("企业年度会员")]
        EnterpriseYearVip_30Platform,

        /// <summary>
        /// 永久
        /// </summary>
        [Description("永久会员")]
        PermanentVip,

        /// <summary>
        /// 年
        /// </summary>
        [Description("年度会员")]
        YearVip,

        /// <summary>
        /// 季度
        /// </summary>
        [Description("季度会员")]
        QuarterVip,

        /// <summary>
        /// 月
        /// </summary>
        [Description("月度会员")]
        MonthVip,

        /// <summary>
        /// 次数包
        /// </summary>
        [Description("功能次数")]
        TimesVip,

        /// <summary>
        /// 非会员
        /// </summary>
        [Description("非会员")]
        None
    }
}
