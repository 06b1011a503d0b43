/*
 * Common fields of every signed request to the vendor cloud: merchant and app id from LyHelper, a
 * fresh nonce, a millisecond timestamp, version 1.0 and the RSA2 signature (set by the caller).
 */
using System;
using WellaRex.BrileZo.ApiSign;

namespace EasyPay.BrileZo
{
    public class BaseModel
    {
        public string mchId { get; set; }
        public string appId { get; set; }
        public string nonce { get; set; }
        public string timestamp { get; set; }
        public string version { get; set; }
        public string sign { get; set; }
        public string signType { get; set; }

        public BaseModel()
        {
            mchId = LyHelper.MchId;
            appId = LyHelper.AppId;
            nonce = Guid.NewGuid().ToString("N");
            timestamp = TimeHelper.DtDateTime2Unix(DateTime.Now, 13).ToString();
            version = "1.0";
            signType = "RSA2";
        }
    }
}
