using System.ComponentModel;

namespace EasyPay.Enums
{
    /// <summary>
    /// 登录类型
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        /// LY平台账户
        /// </summary>
        [Description("星河账户")]
        EvritraLY,

        /// <summary>
        /// 微信登录
        /// </summary>
        [Description("微信")]
        Wechat,

        /// <summary>
        /// 支付宝登录
        /// </summary>
        [Description("支付宝")]
        ALI
    }
}
