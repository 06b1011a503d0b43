/*
 * Vendor order result: a trade number and the URL for that trade.
 */
namespace TorlaVex.ServerCommunicate.JsonModel.EvritraChannel
{
    /// <summary>
    /// 购买订单实体类
    /// </summary>
    internal class PurchaseOrderJsonModel
    {
        public string tradeNo { get; set; }

        public string tradeUrl { get; set; }
    }
}
