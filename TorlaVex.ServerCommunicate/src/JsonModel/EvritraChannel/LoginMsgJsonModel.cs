/*
 * Holds the vendor merchant ID, app ID and key, each copied from ServerCommunicateManager when an
 * instance is constructed.
 */
namespace TorlaVex.ServerCommunicate.JsonModel.EvritraChannel
{
    internal class LoginMsgJsonModel
    {
        public string mchId { get; set; }
        public string appid { get; set; }
        public string key { get; set; }
        public LoginMsgJsonModel() 
        {
            mchId = ServerCommunicateManager.MchId;
            appid = ServerCommunicateManager.AppId;
            key = ServerCommunicateManager.EvritraKey;
        }
    }
}
