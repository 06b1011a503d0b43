using Newtonsoft.Json;

namespace NetPowAnalysisMain.MsgModels
{
    /// <summary>
    /// 广告事件参数
    /// </summary>
    public class AdEventParamModel
    {
        /// <summary>
        /// 广告平台
        /// </summary>
        public string ADPlatform { get; }

        /// <summary>
        /// 广告类型
        /// </summary>
        public string ADType { get; }

        /// <summary>
        /// 广告状态
        /// </summary>
        public string ADStatus { get; }

        /// <summary>
        /// 广告来源
        /// </summary>
        public string ADSource { get; }
    }
}
