/*
 * Stand-in for the WeChat addresses TorlaVex.Account (004) calls itself: the OAuth code exchange
 * (sns/oauth2/access_token), the user profile (sns/userinfo) and the head image the profile points
 * to. A code "X" gives the openid "wx-X"; the profile names the user after the openid.
 */
namespace StubServer
{
    public partial class Server
    {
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
                return Reply.Json("{\"openid\":\"" + openid + "\",\"nickname\":\"user-" + openid + "\",\"headimgurl\":\"" +
                    BaseUrl + "/wx/headimg?openid=" + openid + "\"}");
            });
            Route("/wx/headimg", req => new Reply
            {
                ContentType = "image/svg+xml",
                Body = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"8\" height=\"8\"><rect width=\"8\" height=\"8\" fill=\"#07c160\"/></svg>",
            });
        }
    }
}
