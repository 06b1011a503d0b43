/*
 * The native SDK's login status text: {"loginInfo":{"loginstatus":bool,"token":"..."}}.
 */
using Newtonsoft.Json;

namespace EasyPay.BrileZo
{
    /// <summary>
    /// Maps the outer "loginInfo" object; a text without that key leaves LoginInfo null.
    /// </summary>
    public class LoginContentJsonModel
    {
        [JsonProperty("loginInfo")]
        public LoginInfoModel LoginInfo { get; set; }
    }

    /// <summary>
    /// The JSON keys are lower case, so the mapping comes from the attributes, not from the
    /// property names.
    /// </summary>
    public class LoginInfoModel
    {
        [JsonProperty("loginstatus")]
        public bool LoginStatus { get; set; }
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
