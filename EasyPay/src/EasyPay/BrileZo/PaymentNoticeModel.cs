/*
 * Shape of a payment notice, adding merchant, trade and serial numbers, fee, status, time and
 * attach text to BaseModel, with charSet starting as utf-8. tradeNo is a long, so a non-numeric
 * trade number cannot be read into it.
 */
namespace EasyPay.BrileZo
{
    public class PaymentNoticeModel:BaseModel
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

        public double payFee
        {
            get;
            set;
        }

        public string payStatus
        {
            get;
            set;
        }

        public string payTime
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
