/*
 * Purchase request body for the vendor channel. count defaults to 1, purchasingType to
 * "subscrible" and realm to a fixed host name, so callers set them only to override. vipLength and
 * count are ints. price is numeric and prices is a string, held as separate fields.
 */
namespace TorlaVex.ServerCommunicate.JsonModel.EvritraChannel
{
    /// <summary>
    /// 联想渠道购买值
    /// </summary>
    internal class PurchaseRequestJsonModel
    {
        public string userId { get; set; }
        /// <summary>
        /// 令牌
        /// </summary>
        public string token { get; set; }
        public string packageName { get; set; }
        public string partnerOrder { get; set; }
        public string functionId { get; set; }
        public string productName { get; set; }
        public string productDesc { get; set; }
        /// <summary>
        /// 会员时长
        /// </summary>
        public int vipLength { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int count { get; set; } = 1;
        public double price { get; set; }
        public string prices { get; set; }
        public string installDate { get; set; }
        public string ver { get; set; }
        public string purchasingType { get; set; } = "subscrible";
        public string realm { get; set; } = "pcapp.lenovomm.com";
    }
}
