/*
 * Same signed body as EvritraVipSyncConditionModel with evritraId added. The constructor sets every
 * field and computes sign last. The signed text is only nonce, timestamp and salt, so evritraId,
 * accessToken and packageName do not affect sign. GetSign and GetMD5WithString work the same way
 * as in the other signed models and give 32 uppercase hex digits.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using TorlaVex.ServerCommunicate.Utility;
namespace TorlaVex.ServerCommunicate.JsonModel.EvritraChannel
{
    internal class EvritraVipSyncModel
    {
        public string noncestr { get; set; }
        public string timestamp { get; set; }
        public string sign { get; set; }
        public string accessToken { get; set; }
        public string packageName { get; set; }
        public string evritraId { get; set; }
        public EvritraVipSyncModel(string packagename,string token,string lenovoid) 
        {
            evritraId = lenovoid;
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
                // Each byte becomes two digits; 0x0C gives "c", padded to "0c", uppercased later
                // by GetSign.
                result += Convert.ToString(b[i], 16).PadLeft(2, '0');
            }
            result=result.PadLeft(32, '0');
            return result;
        }
    }
}
