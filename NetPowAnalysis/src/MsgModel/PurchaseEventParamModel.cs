/*
 * Shape for purchase event parameters. Each property is mapped to a JSON key through Newtonsoft
 * attributes. Properties with no attribute, such as Days, Purchased and IsVip, keep their C# names
 * as keys.
 */
using Newtonsoft.Json;

namespace NetPowAnalysis.MsgModel
{
    class PurchaseEventParamModel
    {
        [JsonProperty("purchase_amount")]
        public int PurchaseAmount { get; set; }
        [JsonProperty("purchase_length")]
        public string PurchaseLength { get; set; }
        [JsonProperty("purchase_unit")]
        public string PurchaseUnit { get; set; }
        [JsonProperty("purchase_discount")]
        public double PurchaseDiscount { get; set; }
        [JsonProperty("purchase_times")]
        public int PurchaseTime { get; set; }
        [JsonProperty("purchase_state")]
        public string PurchaseState { get; set; }
        [JsonProperty("purchase_source")]
        public string PurchaseSource { get; set; }
        [JsonProperty("purchase_mode")]
        public string PurchaseMode { get; set; }
        [JsonProperty("purchase_type")]
        public string PurchaseType { get; set; }
        [JsonProperty("purchase_order")]
        public string PurchaseOrder { get; set; }
        [JsonProperty("purchase_origin_order")]
        public string PurchaseOriginOrder { get; set; }
        /// <summary>
        /// long, matching the Unix millisecond values that UserConfig produces.
        /// </summary>
        [JsonProperty("install_time")]
        public long InstallTime { get; set; }
        [JsonProperty("last_update_time")]
        public long LastUpdateTime { get; set; }
        /// <summary>
        /// 内购商品
        /// </summary>
        [JsonProperty("Purchase_Content")]
        public string PurchaseContent { get; set; }
        /// <summary>
        /// Keys come from the attribute, not the property name, as TrackManager writes them.
        /// </summary>
        [JsonProperty("SerialNo")]
        public int SerialNo { get; set; }
        [JsonProperty("totalCount")]
        public long TotalCount { get; internal set; }
        public long Days { get; internal set; }
        public string Purchased { get; internal set; }
        public string IsVip { get; internal set; }
        
    }
}
