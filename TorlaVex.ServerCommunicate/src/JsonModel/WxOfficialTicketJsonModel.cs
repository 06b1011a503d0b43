/*
 * Response envelope whose data field is a single string, with success flag, status code and time.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class WxOfficialTicketJsonModel
    {
        public bool succ { get; set; }
        public int statusCode { get; set; }
        public string data { get; set; }
        public long time { get; set; }
    }
}
