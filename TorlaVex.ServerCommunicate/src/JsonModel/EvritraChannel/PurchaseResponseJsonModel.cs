/*
 * Vendor purchase reply. Unlike the other envelopes, succ, statusCode and time are strings here,
 * and data holds the order result.
 */
namespace TorlaVex.ServerCommunicate.JsonModel.EvritraChannel
{
    /// <summary>
    /// 购买回应实体
    /// </summary>
    internal class PurchaseResponseJsonModel
    {
        public string succ { get; set; }
        public string statusCode { get; set; }
        public PurchaseOrderJsonModel data { get; set; }
        public string time { get; set; }
    }
}
