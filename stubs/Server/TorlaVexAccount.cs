/*
 * Stand-in for the WeChat addresses TorlaVex.Account calls itself: the OAuth code exchange
 * (sns/oauth2/access_token), the user profile (sns/userinfo) and the head image the profile points
 * to. A code "X" gives the openid "wx-X"; the profile names the user after the openid; the head
 * image is a small blank PNG (a format WPF's BitmapImage decodes), and a user test code puts in
 * WeChatWithoutHeadImage has none (an empty address, as WeChat gives).
 */
using System.Collections.Generic;

namespace StubServer
{
    public partial class Server
    {
        /// <summary>Openids whose profile has no head image.</summary>
        public readonly HashSet<string> WeChatWithoutHeadImage = new HashSet<string>();

        partial void RegisterTorlaVexAccount()
        {
            Route("/sns/oauth2/access_token", req =>
            {
                var code = req.Query["code"] ?? "";
                return Reply.Json("{\"access_token\":\"at-" + code + "\",\"expires_in\":7200,\"refresh_token\":\"rt-" + code +
                    "\",\"openid\":\"wx-" + code + "\",\"scope\":\"snsapi_login\",\"unionid\":\"un-" + code + "\"}");
            });
            Route("/sns/userinfo", req =>
            {
                var openid = req.Query["openid"] ?? "";
                bool noImage;
                lock (WeChatWithoutHeadImage)
                {
                    noImage = WeChatWithoutHeadImage.Contains(openid);
                }
                return Reply.Json("{\"openid\":\"" + openid + "\",\"nickname\":\"user-" + openid + "\",\"headimgurl\":\"" +
                    (noImage ? "" : BaseUrl + "/wx/headimg?openid=" + openid) + "\"}");
            });
            Route("/wx/headimg", req => new Reply
            {
                ContentType = "image/png",
                // 8 x 8, white, 8-bit grayscale.
                Data = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAAAAADhZOFXAAAADklEQVR42mP4DwUMlDEA98A/wa9cD80AAAAASUVORK5CYII="),
            });
        }
    }
}
