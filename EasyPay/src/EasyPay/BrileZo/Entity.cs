/*
 * Plain data shapes for the payment service. CreatePaymentModel is the order request body,
 * HttpMessageModel is a generic code, data and message reply, and HttpPurchaseMessageModel is the
 * purchase reply whose data holds an OrderInfoModel with a trade number and URL. Property names
 * are lower-case, so a JSON serializer that uses names as written emits and reads these keys
 * directly.
 */
namespace EasyPay.BrileZo
{
    public class CreatePaymentModel
    {
        public string userId
        {
            get;
            set;
        }
        public string token
        {
            get;
            set;
        }
        public string packageName
        {
            get;
            set;
        }
        public string partnerOrder
        {
            get;
            set;
        }
        public string functionId
        {
            get;
            set;
        }
        public int count
        {
            get;
            // Defaults to 1, so a request built without setting it still orders one unit.
            set;
        } = 1;

        public string productName
        {
            get;
            set;
        }
        public string productDesc
        {
            get;
            set;
        }
        public int vipLength
        {
            get;
            set;
        }
        public string purchasingType
        {
            get;
            // Preset on every instance, so a request carries this purchase kind unless it is
            // overwritten.
            set;
        } = "subscrible";

        public double price
        {
            get;
            set;
        }

        public string realm
        {
            get;
            // Copied from the static realm field of LyHelper when the object is created, so later
            // changes to that field do not reach existing instances.
            set;
        } = LyHelper.EvritraRealm;

        public string prices
        {
            get;
            set;
        }
        public string installDate
        {
            get;
            set;
        }

        public string ver
        {
            get;
            set;
        }




    }
    public class HttpMessageModel
    {
        public string code
        {
            get;
            set;
        }
        public string data
        {
            get;
            set;
        }
        public string message
        {
            get;
            set;
        }
    }

    public class HttpPurchaseMessageModel
    {
        public string succ
        {
            get;
            set;
        }
        public string statusCode
        {
            get;
            set;
        }
        /// <summary>
        /// 订单信息
        /// </summary>
        public OrderInfoModel data
        {
            get;
            set;
        }
        public string time
        {
            get;
            set;
        }
    }
    public class OrderInfoModel
    {
        public string tradeNo
        {
            get;
            set;
        }
        public string tradeUrl
        {
            get;
            set;
        }
    }
}
