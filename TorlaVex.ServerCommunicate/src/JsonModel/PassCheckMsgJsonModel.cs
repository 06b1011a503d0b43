/*
 * Response envelope for a pass check: success flag, status code, message text and a long time
 * value.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class PassCheckMsgJsonModel
    {
        public bool succ { get; set; }
        public int statusCode { get; set; }
        public string msg { get; set; }
        public long time { get; set; }
    }
}
