/*
 * Defines payloads for purchase, internal error and launch events. Each implements
 * IEventParamModel, so it can be assigned to NetPowAnalysisParamModel.EventParam. JsonProperty
 * sets the keys sent to the server. Members without it, such as Days, Purchased and IsVip,
 * serialize under their C# names. The nested PurchaseCategory enum is the category type that
 * TorlaVexHelp.ReportPurchase takes.
 */
using Newtonsoft.Json;

namespace NetPowAnalysisMain.MsgModels
{
    /// <summary>
    /// 购买事件参数
    /// </summary>
    public class PurchaseEventParamModel : IEventParamModel
    {
        [JsonProperty(PropertyName = "purchase_amount")]
        public int PurchaseAmount { get; set; }

        [JsonProperty(PropertyName = "purchase_length")]
        public string PurchaseLength { get; set; }

        [JsonProperty(PropertyName = "purchase_unit")]
        public string PurchaseUnit { get; set; }

        [JsonProperty(PropertyName = "purchase_discount")]
        public double PurchaseDiscount { get; set; }

        /// <summary>
        /// The property name is singular, but the key is "purchase_times".
        /// </summary>
        [JsonProperty(PropertyName = "purchase_times")]
        public int PurchaseTime { get; set; }

        [JsonProperty(PropertyName = "purchase_state")]
        public string PurchaseState { get; set; }

        [JsonProperty(PropertyName = "purchase_source")]
        public string PurchaseSource { get; set; }

        [JsonProperty(PropertyName = "purchase_mode")]
        public string PurchaseMode { get; set; }
        [JsonProperty(PropertyName = "purchase_type")]
        public string PurchaseType { get; set; }
        [JsonProperty(PropertyName = "purchase_order")]
        public string PurchaseOrder  { get; set; }
        [JsonProperty(PropertyName = "purchase_origin_order")]
        public string PurchaseOriginOrder { get; set; }

        /// <summary>
        /// Install and update times are longs, the same type as DeviceInfoModel.FirstInstall and
        /// LastUpdate.
        /// </summary>
        [JsonProperty(PropertyName = "install_time")]
        public long InstallTime { get; set; }

        [JsonProperty(PropertyName = "last_update_time")]
        public long LastUpdateTime { get; set; }
        [JsonProperty(PropertyName = "Purchase_Content")]
        public string PurchaseContent { get; set; }

        [JsonProperty(PropertyName = "SerialNo")]
        public int SerialNo { get; set; }

        /// <summary>
        /// Internal setter, unlike the public setters above, so only this assembly can set it.
        /// </summary>
        [JsonProperty(PropertyName = "totalCount")]
        public long TotalCount { get; internal set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public long Days { get; internal set; }
        /// <summary>
        /// 1是购买  0是 首次弹框 1是续费
        /// </summary>
        public string Purchased { get; internal set; }
        /// <summary>
        /// 是否是VIP 00  alreadyvip
        /// </summary>
        public string IsVip { get; internal set; }
      
        /// <summary>
        /// 购买类型
        /// </summary>
        public enum PurchaseCategory
        {
            /// <summary>
            /// 一天.
            /// </summary>
            one_day = -1,

            /// <summary>
            /// 1周
            /// </summary>
            one_week = 7,
            /// <summary>
            /// 1月.
            /// </summary>
            one_month = 1,

            /// <summary>
            /// 3月.
            /// </summary>
            three_month = 3,

            /// <summary>
            /// 12月.
            /// </summary>
            one_year = 12,

            /// <summary>
            /// 永久.
            /// </summary>
            permanent = 13,

            /// <summary>
            /// 36月.
            /// </summary>
            three_years = 36,
            /// <summary>
            /// Zero, so default(PurchaseCategory) and an unassigned field read as unknow. The
            /// values do not follow the order of lengths (one_week is 7, one_month is 1), so
            /// compare categories by name rather than by numeric size.
            /// </summary>
            unknow = 0,
        }
    }

    /// <summary>
    /// 内部异常错误
    /// </summary>
    public class WinExceptionEventParamModel : IEventParamModel
    {
        /// <summary>
        /// Source and ErrorMsg are free text. SerialNo is a string here, while other payloads use
        /// an int or a long.
        /// </summary>
        [JsonProperty(PropertyName = "source")]
        public string Source { get; set; }

        [JsonProperty(PropertyName = "errorMsg")]
        public string ErrorMsg { get; set; }

        [JsonProperty(PropertyName = "serialNo")]
        public string SerialNo { get; set; }

        /// <summary>
        /// Internal setter, so only this assembly can set it.
        /// </summary>
        [JsonProperty(PropertyName = "totalCount")]
        public long TotalCount { get; internal set; }
    }

    /// <summary>
    /// 工控机启动统计.
    /// </summary>
    public class WMLaunchEventParamModel : IEventParamModel
    {
        /// <summary>
        /// 第一次启动.
        /// </summary>
        [JsonProperty(PropertyName = "first_launch")]
        public long FirstLauch { get; internal set; }

        /// <summary>
        /// 第一次安装.
        /// </summary>
        [JsonProperty(PropertyName = "first_install")]
        public long FirstInstall { get; internal set; }

        /// <summary>
        /// 最后一次更新.
        /// </summary>
        [JsonProperty(PropertyName = "last_update")]
        public long LastUpdate { get; internal set; }

        /// <summary>
        /// SerialNo and TotalCount are longs in this payload, while the same keys hold other types
        /// in other payload classes.
        /// </summary>
        [JsonProperty(PropertyName = "serialNo")]
        public long SerialNo { get; internal set; }

        [JsonProperty(PropertyName = "totalCount")]
        public long TotalCount { get; internal set; }
    }
}
