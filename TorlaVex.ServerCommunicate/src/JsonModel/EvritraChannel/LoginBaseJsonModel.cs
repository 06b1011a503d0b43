/*
 * Common fields for signed requests to the vendor channel. Merchant and app IDs come from
 * ServerCommunicateManager, signType is fixed to "RSA2" and version to "1.0". The nonce is a
 * 32-digit Guid and the timestamp comes from TimeHelper. The constructor leaves sign null;
 * QRcodeModel serializes the object, adds its own keys and then fills sign.
 */
using System;
using TorlaVex.ServerCommunicate.Utility;
namespace TorlaVex.ServerCommunicate.JsonModel.EvritraChannel
{
    internal class LoginBaseJsonModel
    {
        //    所属组织ID mchId 是 String(64)

        //应用ID appId 是 String(64)

        //随机数 nonce 是 String(32)

        //时间戳 timestamp 是 String yyyy-MM-dd HH:mm:ss

        //接口版本号 version 是 String(5) 固定值：1.0

        //签名 sign 是 String(256)

        //签名算法类型(目前仅支持RSA2) signType 是 String(32) 固定值 RSA2
        public string mchId { get; set; }
        public string appId { get; set; }
        public string nonce { get; set; }
        public string timestamp { get; set; }
        public string version { get; set; }
        public string sign { get; set; }
        public string signType { get; set; }
        public LoginBaseJsonModel()
        {
            mchId = ServerCommunicateManager.MchId;
            appId = ServerCommunicateManager.AppId;
            signType = "RSA2";
            version = "1.0";
            nonce = Guid.NewGuid().ToString("N");
            timestamp = TimeHelper.DtDateTime2Unix(DateTime.Now ,13).ToString();
        }
    }
}
