using System.ComponentModel;

namespace EasyPay.Enums
{
    /// <summary>
    /// 平台
    /// </summary>
    public enum Platform
    {
        /// <summary>
        /// 微软商店
        /// </summary>
        [Description("微软商店")]
        uwp,

        /// <summary>
        /// 第三方
        /// </summary>
        [Description("第三方平台")]
        win32
    }
}
