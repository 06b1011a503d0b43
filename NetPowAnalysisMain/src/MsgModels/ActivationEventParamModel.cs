/*
 * Payload for a software activation event, holding only the activation time under "active_time".
 */
using Newtonsoft.Json;

namespace NetPowAnalysisMain.MsgModels
{
    /// <summary>
    /// 软件激活统计接口模型
    /// </summary>
    public class ActivationEventParamModel : IEventParamModel
    {
        [JsonProperty(PropertyName = "active_time")]
        public string ActiveTime { get; internal set; }
    }
    
}
