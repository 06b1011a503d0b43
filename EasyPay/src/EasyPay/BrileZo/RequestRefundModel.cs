/*
 * Refund request body. The amount is a string, so whoever fills it decides its number format.
 */
namespace EasyPay.BrileZo
{
    public class RequestRefundModel:BaseModel
    {
        public string tradeNo
        {
            get;set;
        }

        public string refundAmount
        {
            get;
            set;
        }

        public string refundNotify
        {
            get;set;
        }
    }
}
