/*
 * Signature inputs and result: nonce, a numeric timestamp (a long here, not a string as in
 * CommonJsonModel), sign, scene string and package name.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class WxOfficialSignJsonModel
    {
        public string noncestr { get; set; }
        public long timestamp { get; set; }
        public string sign { get; set; }
        public string sceneStr { get; set; }
        public string packageName { get; set; }
    }
}
