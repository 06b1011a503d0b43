/*
 * Stand-in for the models of the 360 pay SDK (SDK360Pay.Models), as the TorlaVex purchase screens
 * use them.
 */
namespace SDK360Pay.Models
{
    public class Sdk360Env
    {
        public string AppId { get; set; }
        public long Qid { get; set; }
    }

    public class Sdk360OrderRequest
    {
        public string OrderId { get; set; }
        /// <summary>In cents.</summary>
        public uint Amount { get; set; }
        /// <summary>Unix seconds.</summary>
        public long OrderCreateTime { get; set; }
        public string UserId { get; set; }
        public string ProductId { get; set; }
        public string ProductDescription { get; set; }
    }

    public class Sdk360OrderResponse
    {
        /// <summary>In cents.</summary>
        public uint Amount { get; set; }
        public string QrCode { get; set; }
    }

    public enum Sdk360PayStatus
    {
        PAY_STATUS_SUCCESS = 1
    }

    public class Sdk360PayStatusChangedEventArgs
    {
        public Sdk360PayStatus PayStatus { get; set; }
        public bool Handled { get; set; }
    }
}
