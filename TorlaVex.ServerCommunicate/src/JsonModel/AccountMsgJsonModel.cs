/*
 * Server envelope for account calls: success flag, status code, message text, the account data and
 * a time value held as a long.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class AccountMsgJsonModel
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool succ { get; set; }
        public int statusCode { get; set; }
        public string msg { get; set; }//默认数据
        public AccountBaseJsonModel data { get; set; }

        public  long time { get; set; }

    }
}
