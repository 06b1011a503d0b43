/*
 * JSON payload with lowercase names carrying user ID, open ID and access token.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class WxOfficialQrcodeUserDataJsonModel
    {
        public string userId { get; set; }
        public string openId { get; set; }
        public string accessToken { get; set; }
    }
}
