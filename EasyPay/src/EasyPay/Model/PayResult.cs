/*
 * What Purchase returns: whether an order was made, its number, the QR text and the amount.
 */
using EasyPay.Enums;

namespace EasyPay.Model
{
    public class PayResult
    {
        public bool IsSuccess { get; set; }
        public UserAccountType UserAccountType { get; set; }
        /// <summary>
        /// 二维码内容
        /// </summary>
        public string SuccessMessage { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string PurchaseOrder { get; set; }
        public double PayAmount { get; set; }
    }
}
