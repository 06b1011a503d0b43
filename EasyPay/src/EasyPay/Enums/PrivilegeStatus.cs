/*
 * Lists the three load states of a user's privileges, each with a Chinese Description attribute
 * for its display text.
 */
using System.ComponentModel;

namespace EasyPay.Enums
{
    public enum PrivilegeStatus
    {
        /// <summary>
        /// 机型特权的交互状态.
        /// </summary>
        [Description("加载中")]
        Loading,

        /// <summary>
        /// 加载成功
        /// </summary>
        [Description("加载成功")]
        Suc,

        /// <summary>
        /// 加载失败
        /// </summary>
        [Description("加载失败")]
        Fail,
    }
}
