/*
 * The login / pay provider an account or a payment belongs to. The callers spell one provider in
 * several ways; every spelling of a provider shares its value, so a provider registered under one
 * spelling is found under the others. None (0) is the Microsoft Store provider and the default.
 */
namespace TorlaVex.Common.Enums
{
    public enum AccountCategory
    {
        /// <summary>
        /// Microsoft Store (also the default of a new account)
        /// </summary>
        None = 0,
        Microsoft = None,
        google = None,

        /// <summary>
        /// 微信
        /// </summary>
        WeChat = 1,
        Wechat = WeChat,
        putao = WeChat,

        /// <summary>
        /// 支付宝
        /// </summary>
        ALI = 2,
        Ali = ALI,
        Alipay = ALI,
        AliPay = ALI,
        Torlavex = ALI,

        /// <summary>
        /// 联运渠道
        /// </summary>
        Evritra = 3,
        ly = Evritra,

        /// <summary>
        /// 微信公众号
        /// </summary>
        WxOfficialOpenId = 4,
        WechatOfficial = WxOfficialOpenId,
        my360 = WxOfficialOpenId,

        /// <summary>
        /// 360闪电支付
        /// </summary>
        LightningPlay = 5,
    }
}
