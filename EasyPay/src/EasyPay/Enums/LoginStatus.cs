using System.ComponentModel;

namespace EasyPay.Enums
{
    /// <summary>
    /// 登录状态改变
    /// </summary>
    public enum LoginStatus
    {
        /// <summary>
        /// 登录中
        /// </summary>
        [Description("登陆中")]
        Loading,

        /// <summary>
        /// 登录成功
        /// </summary>
        [Description("登陆成功")]
        Suc,

        /// <summary>
        /// 登录失败
        /// </summary>
        [Description("登陆失败")]
        Fail,
    }
}
