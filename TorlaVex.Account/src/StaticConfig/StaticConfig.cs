/*
 * Holds the WeChat and Alipay login endpoints and the WeChat app parameters as static values.
 */
namespace TorlaVex.Account.StaticConfig
{
    public static class StaticConfig
    {
        /// <summary>
        /// WeChat open platform (login page) and WeChat API addresses; the host may point them elsewhere.
        /// </summary>
        public static string WeChatOpen_Host = "https://open.weixin.qq.com";
        public static string WeChatApi_Host = "https://api.weixin.qq.com";

        /// <summary>
        /// Rebuilt on each read from WeChatOpen_Host, the app id and the redirect constant, so
        /// reassigning the host changes every later URL.
        /// </summary>
        public static string WeChatLogin_WebURL
        {
            get
            {  
                return $"{WeChatOpen_Host}/connect/qrconnect?appid={WeChatLogin_AUTHURL_Arg_AppID}&redirect_uri={WeChatLogin_WebURL_Arg_Redirect}&response_type=code&scope=snsapi_login&state=STATE#wechat_redirect";
            }
        }
        public const string WeChatLogin_WebURL_Arg_Redirect = Login.TorlavexLogin.WeChatLogin_WebURL_Arg_Redirect;

        public const string WeChatLogin_AUTHURL = "https://api.weixin.qq.com/sns/oauth2/access_token?grant_type=authorization_code";


        public const string WeChatLogin_AUTHURL_Arg_AppID = "YOUR_WECHAT_APP_ID";
        public const string WeChatLogin_AUTHURL_Arg_Secret = "YOUR_WECHAT_APP_SECRET";

        /// <summary>
        /// A composite format string: {0} takes the Alipay app id and {1} the redirect address, for
        /// use with string.Format.
        /// </summary>
        public static string ALILogin_WebURL = "https://openauth.alipay.com/oauth2/publicAppAuthorize.htm?app_id={0}&scope=auth_base&redirect_uri={1}";
    }
}
