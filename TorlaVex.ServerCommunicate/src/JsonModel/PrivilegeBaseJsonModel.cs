/*
 * One price item as the server returns it. buyCount is an int and price and discount are doubles
 * here. The request-side CommonJsonModel.Function holds buyCount and price as strings, so values
 * moved between the two need conversion.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    internal class PrivilegeBaseJsonModel
    {
        /// <summary>
        /// 购买类型：周期性或者一次性
        /// </summary>
        public string purchasingType { get; set; }
        /// <summary>
        /// 功能Id:当前，这个Id等同于SKU，在不同的渠道商上不同。
        /// </summary>
        public string functionId { get; set; }

        /// <summary>
        /// 购买次数(一般是1)
        /// </summary>

        public int buyCount { get; set; }
        /// <summary>
        /// 套餐价格
        /// </summary>

        public double price { get; set; }
        /// <summary>
        /// 标题
        /// </summary>

        public string subject { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public double discount { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string recommended { get; set; }
    }
}
