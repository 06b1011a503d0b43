/*
 * Refund counterpart of the payment notice, with refundFee, refundStatus and refundTime in place
 * of the payment fields. charSet also starts as utf-8, and tradeNo is likewise a long.
 */
namespace EasyPay.BrileZo
{
    public class RefundNoticeModel: BaseModel
    {
        public string mchNo
        {
            get;
            set;
        }

        public long tradeNo
        {
            get;
            set;
        }

        public string serialsNo
        {
            get;
            set;
        }

        public double refundFee
        {
            get;
            set;
        }

        public string refundStatus
        {
            get;
            set;
        }

        public string refundTime
        {
            get;
            set;
        }

        public string attach
        {
            get;
            set;
        }

        public string charSet
        {
            get;
            set;
        } = "utf-8";

    }
}
