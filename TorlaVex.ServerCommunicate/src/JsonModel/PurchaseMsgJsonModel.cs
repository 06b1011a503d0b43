/*
 * Server envelope for a purchase: success flag, status code, order data and a time value.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    internal class PurchaseMsgJsonModel
    {
        public bool succ { get; set; }
        public int statusCode { get; set; }
        public PurchaseBaseJsonModel data { get; set; }
        public long time { get; set; }
    }
}
