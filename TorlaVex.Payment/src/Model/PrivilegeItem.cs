using TorlaVex.ServerCommunicate.CommonModel;

namespace TorlaVex.Payment.Model
{
    /// <summary>
    /// 权益(费用项)，即服务端的 PrivilegeModel 加上折后价
    /// </summary>
    public class PrivilegeItem : PrivilegeModel
    {
        /// <summary>
        /// 折后价：Discount 是乘数，原价 30、折扣 0.8 得 24
        /// </summary>
        public double DiscountPrice => (double)((decimal)OriginalPrice * (decimal)Discount);
    }
}
