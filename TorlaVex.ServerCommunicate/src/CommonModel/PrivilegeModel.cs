using TorlaVex.Common.Enums;
namespace TorlaVex.ServerCommunicate.CommonModel
{
    /// <summary>
    /// 权益(费用项)Model
    /// </summary>
    public class PrivilegeModel
    {
        /// <summary>
        /// 原价
        /// </summary>
        public double OriginalPrice { get; set; }
        /// <summary>
        /// 格式化的原价
        /// </summary>
        public string FormatterPrice { get; set; }
        /// <summary>
        /// 格式化的打折后价格
        /// </summary>
        public string FormatterDiscountPrice { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public double Discount { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 功能Id，也就是SKU，在不同渠道商上唯一。
        /// </summary>
        public string FunctionId { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 分类
        /// </summary>
        public PrivilegeCategory Category { get; set; }
        /// <summary>
        /// 购买类型
        /// </summary>
        public string PurchaseType { get; set; }
    }
}
