using System.ComponentModel;

namespace EasyPay.Enums
{
    /// <summary>
    /// 用户账户类型
    /// </summary>
    public enum UserAccountType
    {
        /// <summary>
        /// 第三方平台
        /// </summary>
        [Description("第三方平台用户类型")]
        Nation,

        /// <summary>
        /// 微软应用商店
        /// </summary>
        [Description("微软商店平台用户类型")]
        Mircosoft
    }
}
