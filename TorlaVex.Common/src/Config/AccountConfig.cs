/*
 * The host's settings for the TorlaVex account and payment libraries. The host fills them at start,
 * before AccountHelper/PayHelper are first used: credentials, channel, app name and the install
 * and update times sent with each order.
 */
using System;
using TorlaVex.Common.Enums;

namespace TorlaVex.Config
{
    public static class AccountConfig
    {
        /// <summary>
        /// 支付宝AppId
        /// </summary>
        public static string AliAppId { get; set; } = "";
        /// <summary>
        /// 包名
        /// </summary>
        public static string PackageName { get; set; } = "";
        /// <summary>
        /// 签名盐
        /// </summary>
        public static string AuthKey { get; set; } = "";
        /// <summary>
        /// 联运商户号（数字）
        /// </summary>
        public static string EvritraMchId { get; set; } = "0";
        /// <summary>
        /// 联运AppId（数字）
        /// </summary>
        public static string EvritraAppId { get; set; } = "0";
        /// <summary>
        /// 联运私钥
        /// </summary>
        public static string EvritraPrivateKey { get; set; } = "";
        /// <summary>
        /// 渠道
        /// </summary>
        public static DataServicesPlatform PackageChannel { get; set; }
        /// <summary>
        /// 软件名称
        /// </summary>
        public static string AppName { get; set; } = "";
        /// <summary>
        /// 是否上报SEM回传
        /// </summary>
        public static bool IsActive { get; set; }
        /// <summary>
        /// 首次安装时间
        /// </summary>
        public static DateTime FirstInstallDateTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 更新时间
        /// </summary>
        public static DateTime UpdateDateTime { get; set; } = DateTime.Now;
    }
}
