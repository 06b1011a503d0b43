/*
 * Builds payment-status query bodies as dynamic ExpandoObjects with two members: signParams, which
 * holds the provider's query fields, and verifyParams, which holds a nonce, a Unix-seconds
 * timestamp and a signature. Both builders call GetTimeStamp and then GetSign. GetSign joins the
 * nonce and timestamp with a shared salt and hashes the result through GetMD5WithString. Nothing
 * is shared between calls, and every call draws fresh GUID nonces.
 */
using System;
using System.Text;
using System.Dynamic;
using System.Security.Cryptography;
using System.Web;

namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class PassCheckJsonModel
    {
        public static ExpandoObject GetWeChatPassCheckModel(string userId, string tradeNo)
        {
            dynamic signParams = new ExpandoObject();
            dynamic bizContent = new ExpandoObject();

            bizContent.appid = ServerCommunicateManager.WeChatPay_APPID_Pay;
            bizContent.mch_id = "YOUR_MCH_ID";
            // The "N" format gives 32 lowercase hex characters with no hyphens; this nonce is
            // separate from the verification nonce drawn below.
            bizContent.nonce_str = Guid.NewGuid().ToString("N");
            bizContent.out_trade_no = tradeNo;

            signParams.signParams = bizContent;

            string timestamp = GetTimeStamp();
            string noncestr = Guid.NewGuid().ToString("N");
            dynamic verifyParams = new ExpandoObject();

            verifyParams.noncestr = noncestr;
            verifyParams.timestamp = timestamp;
            // The signature is computed from noncestr and timestamp alone; packageName and userId
            // do not enter it.
            verifyParams.sign = GetSign(noncestr, timestamp);
            verifyParams.packageName = ServerCommunicateManager.Camory_AUTH_PackageName;
            verifyParams.userId = userId;

            signParams.verifyParams = verifyParams;

            return signParams;
        }

        public static ExpandoObject GetAlipayPassCheckModel(string userId, string tradeNo)
        {
            dynamic signParams = new ExpandoObject();
            dynamic bizContent = new ExpandoObject();
            bizContent = new ExpandoObject();

            bizContent.app_id = ServerCommunicateManager.ALILogin_WebURL_Arg_APPID;
            bizContent.timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            bizContent.method = "alipay.trade.query";
            bizContent.sign_type = "RSA2";

            bizContent.charset = "utf-8";
            bizContent.version = "1.0";
            bizContent.method = "alipay.trade.query";
            bizContent.sign_type = "RSA2";

            dynamic bizInfo = new ExpandoObject();
            bizInfo.out_trade_no = tradeNo;

            // biz_content stays a nested object here rather than a pre-serialized string.
            bizContent.biz_content = bizInfo;

            signParams.signParams = bizContent;

            string timestamp = GetTimeStamp();
            string noncestr = Guid.NewGuid().ToString("N");
            dynamic verifyParams = new ExpandoObject();

            verifyParams.noncestr = noncestr;
            verifyParams.timestamp = timestamp;
            verifyParams.sign = GetSign(noncestr, timestamp);
            verifyParams.packageName = ServerCommunicateManager.Camory_AUTH_PackageName;

            signParams.verifyParams = verifyParams;

            return signParams;
        }

        public static string GetSign(string nonce_str, string timestamp)
        {
            // For example, nonce "ab" and timestamp "100" give "noncestr=ab&timestamp=100&key="
            // followed by the salt, which is then hashed and uppercased to 32 hex characters.
            var md5original = "noncestr=" + nonce_str + "&timestamp=" + timestamp + "&key=" + ServerCommunicateManager.Camory_AUTH_Salt;
            md5original = GetMD5WithString(md5original).ToUpper();
            return md5original;
        }

        public static string GetMD5WithString(string source)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] bytes = Encoding.UTF8.GetBytes(source);

            byte[] hash = md5.ComputeHash(bytes, 0, bytes.Length);

            md5.Clear();

            string str = string.Empty;

            for (int i = 0; i < hash.Length; i++)
            {
                // Convert.ToString(b, 16) drops leading zeros, so padding keeps every byte two
                // characters wide; for example, 0x0A becomes "0a".
                str += Convert.ToString(hash[i], 16).PadLeft(2, '0');
            }

            str = str.PadLeft(32, '0');

            return str;
        }

        public static string GetTimeStamp()
        {
            // Counts from DateTime.UtcNow; Convert.ToInt64 rounds the fractional seconds to the
            // nearest whole second rather than truncating them.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }
    }
}
