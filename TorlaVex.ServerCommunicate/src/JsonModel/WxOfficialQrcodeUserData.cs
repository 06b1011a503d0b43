/*
 * Client-side result of polling a login QR code: scan state plus user ID, open ID and access
 * token.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class WxOfficialQrcodeUserData
    {
        public LoginQrcodeState State { get; set; }

        public string UserId { get; set; }

        public string OpenId { get; set; }

        public string AccessToken { get; set; }
    }
}
