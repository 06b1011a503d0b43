using System.ComponentModel;

namespace EasyPay.Enums
{
    /// <summary>
    /// 登录方式
    /// </summary>
    public enum LoginWay
    {
        /// <summary>
        /// 阿里微信第三方
        /// </summary>
        [Description("阿里微信第三方")]
        AlipayOrWechat,

        /// <summary>
        /// LY平台sdk
        /// </summary>
        [Description("星河sdk")]
        EvritraSDK,
    }
}
