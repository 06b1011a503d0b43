/*
 * Response envelope whose data holds the user ID, open ID and token payload, with success flag,
 * status code and time.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class WxOfficialQrcodeStatusJsonModel
    {
        public bool succ { get; set; }
        public int statusCode { get; set; }
        public WxOfficialQrcodeUserDataJsonModel data { get; set; }
        public long time { get; set; }
        
    }
}
