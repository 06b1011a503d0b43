/*
 * Order data returned when a payment QR is requested: trade identifiers and QR link fields. Fields
 * a reply omits stay null.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    internal class PurchaseBaseJsonModel
    {
        public string outTradeId { get; set; }
        public string out_trade_no { get; set; }
        public string code_url { get; set; }
        public string qr_code { get; set; }
        public string trade_type { get; set; }
        public string prepay_id { get; set; }
    }
}
