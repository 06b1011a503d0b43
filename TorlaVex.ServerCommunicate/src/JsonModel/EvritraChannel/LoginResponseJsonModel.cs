/*
 * Vendor reply envelope. code stays a string, which keeps leading zeros such as in 0000, and data
 * is held as plain text.
 */
namespace TorlaVex.ServerCommunicate.JsonModel.EvritraChannel
{
    internal class LoginResponseJsonModel
    {
        /// CODE:
        //0000 处理成功
        //2001 参数错误
        //2001 mchid错误
        //2001 appid错误
        //2001 key错误
        //2001 sign错误
        public string code { get; set; }
        public string data { get; set; }
        public string message { get; set; }


    }
}
