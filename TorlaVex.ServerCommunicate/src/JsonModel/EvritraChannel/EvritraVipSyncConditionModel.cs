/*
 * Signed request body carrying an access token and package name for the vendor channel's VIP sync.
 * The constructor fills every field and computes sign last, because GetSign hashes noncestr and
 * timestamp with the shared salt. accessToken and packageName are not part of the signed text. The
 * nonce is a Guid in "N" form, 32 hex digits without hyphens. The timestamp comes from
 * TimeHelper.DtDateTime2Unix called with 13, and the hashing matches CommonJsonModel.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using TorlaVex.ServerCommunicate.Utility;

namespace TorlaVex.ServerCommunicate.JsonModel.EvritraChannel
{
    internal class EvritraVipSyncConditionModel
    {
        public string noncestr { get; set; }
        public string timestamp { get; set; }
        public string sign { get; set; }
        public string accessToken { get; set; }
        public string packageName { get; set; }
        public EvritraVipSyncConditionModel(string packagename, string token) 
        {
            noncestr = Guid.NewGuid().ToString("N");
            timestamp = TimeHelper.DtDateTime2Unix(DateTime.Now, 13).ToString();
            accessToken = token;
            packageName = packagename;
            sign = GetSign();
        }

        public string GetSign()
        {
            var SignStr = $"noncestr={noncestr}&timestamp={timestamp}&key={ServerCommunicateManager.Camory_AUTH_Salt}";
            SignStr = GetMD5WithString(SignStr).ToUpper();
            return SignStr;
        }

        public string GetMD5WithString(string source)
        {
            MD5 md5Hash = new MD5CryptoServiceProvider();//创建一个md5Hash值
            byte[] bytes = Encoding.UTF8.GetBytes(source);//将参数字符串转化为字节数组
            byte[] b = md5Hash.ComputeHash(bytes, 0, bytes.Length); //计算字节数组的Hash
            md5Hash.Clear();
            string result = string.Empty;
            for (int i = 0; i < b.Length; i++)
            {
                // Two hex digits per byte; 0x05 gives "5", padded to "05".
                result += Convert.ToString(b[i], 16).PadLeft(2, '0');
            }
            result = result.PadLeft(32, '0');
            return result;
        }
    }
}
