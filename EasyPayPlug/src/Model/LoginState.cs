/*
 * Defines three login stages, each with a Description attribute that holds its display text. The
 * values run 0, 1 and 2 in declaration order.
 */
using System.ComponentModel;

namespace EasyPayPlug.Model
{
    public enum LoginState
    {
        /// <summary>
        /// 未登录
        /// </summary>
        [Description("未登录")]
        NotLoggedIn,

        /// <summary>
        /// 登录中
        /// </summary>
        [Description("登录中")]
        LoggingIn,


        /// <summary>
        /// 已登录
        /// </summary>
        [Description("已登录")]
        LoggedIn,
    }
}
