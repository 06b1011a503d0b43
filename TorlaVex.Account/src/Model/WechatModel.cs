/*
 * Holds data shapes for a third-party web sign-in: a token response (access and refresh tokens,
 * lifetime in seconds, user identifiers and granted scopes) and a user profile (avatar address and
 * nickname). Neither type holds logic; callers fill and read them.
 */
namespace TorlaVex.Account.Model
{
    internal class WechatLoginResponseModel
    {
        /// <summary>
        /// 微信接口调用凭证
        /// </summary>
        public string access_token { get; set; }
        /// <summary>
        /// 微信access_token的有效期，单位：秒
        /// </summary>
        public int expires_in { get; set; }
        /// <summary>
        /// 微信刷新access_token凭证
        /// </summary>
        public string refresh_token { get; set; }
        /// <summary>
        /// 授权用户唯一标识
        /// </summary>
        public string openid { get; set; }
        /// <summary>
        /// 用户授权的作用域，使用逗号（,）分隔
        /// </summary>
        public string scope { get; set; }
        /// <summary>
        /// 用户统一标识
        /// </summary>
        public string unionid { get; set; }
    }
    /// <summary>
    /// Public, unlike the token response, which stays internal to this assembly; it carries only
    /// the two profile fields used for display.
    /// </summary>
    public class WechatUserInfoResponseModel
    {
        public string headimgurl { get; set; }
        public string nickname { get; set; }
    }
}
