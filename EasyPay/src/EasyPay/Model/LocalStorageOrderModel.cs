/*
 * The orders kept on this machine (JsonConfig file): when the list was last written and each order
 * number with its time.
 */
using System;
using System.Collections.Generic;

namespace EasyPay.Model
{
    public class LocalStorageOrderModel
    {
        public DateTime UpLoadTime { get; set; }
        public List<OrderInfo> OrderInfo { get; set; }
    }

    public class OrderInfo
    {
        public DateTime CreationTime { get; set; }
        public string OrderNo { get; set; }
    }
}
