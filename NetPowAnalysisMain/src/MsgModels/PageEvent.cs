/*
 * Defines payloads for page, app-launch and VIP purchase events. AppLaunchEventParamModel extends
 * PageEventParamModel, and PurchaseVipEventParamModel extends AppLaunchEventParamModel. A purchase
 * payload therefore carries every page field and passes an "is PageEventParamModel" test. Members
 * without JsonProperty serialize under their C# names, including the public fields of both
 * subclasses.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NetPowAnalysisMain.MsgModels
{
    /// <summary>
    /// 页面事件参数--页面统计公共接口模型
    /// </summary>
    public class PageEventParamModel : IEventParamModel
    {
        /// <summary>
        /// PostClient treats PageURL "Health" specially: such messages get MsgKind.Health, are not
        /// stored after a failed upload and produce no derived click message.
        /// </summary>
        [JsonProperty(PropertyName = "pageUrl")]
        public string PageURL { get; internal set; }

        /// <summary>
        /// SerialNo and TotalCount are the only page members with custom keys. The properties below
        /// serialize under their own names; Location, for example, is sent as "Location".
        /// </summary>
        [JsonProperty(PropertyName = "serialNo")]
        public int SerialNo { get; internal set; }

        [JsonProperty(PropertyName = "totalCount")]
        public long TotalCount { get; internal set; }
        /// <summary>
        /// 自定义参数，用户传
        /// </summary>
        public string customProperty { get; internal set; }
        /// <summary>
        /// 按钮名称
        /// </summary>
        public string Source { get; internal set; }
        /// <summary>
        /// 事件名称
        /// </summary>
        public string ActionType { get; internal set; }
        /// <summary>
        /// 功能名称
        /// </summary>
        public string function_name { get; internal set; }
        /// <summary>
        /// yes/no
        /// </summary>
        public string is_like { get; internal set; }
        /// <summary>
        /// 驱动修复--成功/失败
        /// </summary>
        public string step_name { get; internal set; }
        /// <summary>
        /// 成功 0 /失败1
        /// </summary>
        public string Statue { get; internal set; }
        /// <summary>
        /// 页面数量
        /// </summary>
        public string PagesNum { get; internal set; }
        /// <summary>
        /// 失败原因
        /// </summary>
        public string FailReason { get; internal set; }
        /// <summary>
        /// 页面名称
        /// </summary>
        public string Location { get; internal set; }
        /// <summary>
        /// Serialized as a nested JSON object; a null dictionary is written as null.
        /// </summary>
        public Dictionary<string,string> CustomDict { get; internal set; }
        /// <summary>
        /// 下载地址-下载文件名称或者链接
        /// </summary>
        public string Button_Click { get; internal set; }
        /// <summary>
        /// 下载状态-jumpstart / jumpback  
        /// </summary>
        public string state { get; internal set; }
        /// <summary>
        /// 耗时 -毫秒
        /// </summary>

        public string active_time { get; internal set; }
    }
    /// <summary>
    /// 购买VIP事件.
    /// </summary>
    public class PurchaseVipEventParamModel : AppLaunchEventParamModel
    {
        /// <summary>
        /// Vip访问次数.
        /// </summary>
        public int VipVisitTimes;

        /// <summary>
        /// 是否存在续费.
        /// </summary>
        public bool IsRenewal;

        /// <summary>
        /// 是否成功购买 true成功 flase 失败
        /// </summary>
        public bool PaidSucc;

        /// <summary>
        /// 来源.
        /// </summary>
        public string VipSource;
        /// <summary>
        /// 购买内容
        /// </summary>
        public string PurchaseContent;
    }
    /// <summary>
    /// 应用启动事件.
    /// </summary>
    public class AppLaunchEventParamModel : PageEventParamModel
    {
        /// <summary>
        /// 总计启动天数.
        /// </summary>
        public int LaunchDays;

        /// <summary>
        /// 总计启动次数.
        /// </summary>
        public int LaunchTimes;

        /// <summary>
        /// 是不是Vip.
        /// </summary>
        public bool IsVip;

        /// <summary>
        /// 是否是新用户
        /// </summary>
        public bool IsNewUser;
    }
}
