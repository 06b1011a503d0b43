/*
 * The settings UserAccountHelper.Initialize copies from the host, and the server addresses the
 * account calls. Each address keeps its default and may be set by the host before use.
 * CreatePaymentUrl is the LY order address that LyHelper owns (one value, read under two names).
 */
using EasyPay.BrileZo;

namespace EasyPay
{
    public static class AccountConfig
    {
        public static string WeChatLogin_WebURL_Arg_APPID;
        public static string WeChatLogin_AUTHURL_Arg_Secret;
        public static string ALILogin_WebURL_Arg_APPID;
        public static string Lantanex_AUTH_PackageName;
        public static string Lantanex_AUTH_Salt;
        public static string Lantanex_ChannelName;
        public static string Lantanex_AUTH_PackageVersionCode;

        /// <summary>
        /// LY下单地址
        /// </summary>
        public static string CreatePaymentUrl => LyHelper.CreatePaymentUrl;

        /// <summary>
        /// 支付/账户服务地址
        /// </summary>
        public static string PayServerUrl = "https://pay.payservice.example/appPay/api/";
        /// <summary>
        /// 单次价格服务地址 (GetDaysOncePrice)
        /// </summary>
        public static string OncePriceServerUrl = "https://pay.camoryapps.example/appPay/api/";
        /// <summary>
        /// 微信 OAuth 接口地址
        /// </summary>
        public static string WeChatApiUrl = "https://api.weixin.qq.com/";
        /// <summary>
        /// 微信扫码登录页、回跳地址与支付宝授权页
        /// </summary>
        public static string WeChatLoginPageUrl = "https://open.weixin.qq.com/connect/qrconnect";
        public static string WeChatRedirectUrl = "https://www.payservice.example";
        public static string AliLoginPageUrl = "https://openauth.alipay.com/oauth2/publicAppAuthorize.htm";
    }
}
