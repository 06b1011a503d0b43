/*
 * Builds the body of a signed request for an access key. The constructor stores the oss key,
 * package name and salt, then fills noncestr, timestamp and sign in that order, because GetSign
 * reads the first two. The salt is kept out of serialized JSON. It reaches the server only inside
 * the uppercase MD5 hex digest of "noncestr=…&timestamp=…&key=salt".
 */
using System;
using System.Text;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace TorlaVex.ServerCommunicate.JsonModel
{
    /// <summary>
    /// 获取签名Model
    /// </summary>
    public class GetAccessSecretKeyJsonModel
    {
        public static GetAccessSecretKeyJsonModel GetStandardModel(string ossKey, string packName, string salt)
        {
            return new GetAccessSecretKeyJsonModel(ossKey, packName, salt);
        }

       public  GetAccessSecretKeyJsonModel(string ossKey, string packName, string salt)
        {
            packageName = packName;
            this.ossKey = ossKey;
            this.salt = salt;
            noncestr = GetNoncestr();
            timestamp= GetTimeStamp();
            // Sign is computed only once, here. If noncestr, timestamp or salt change later, sign
            // no longer matches them until GetSign is called and its result assigned again.
            sign = GetSign();
           
           
        }
        public string noncestr { get; set; }
        public string timestamp { get; set; }

        [JsonIgnore]
        public string salt { get; set; }

        public string packageName { get; set; }

        public string sign { get; set; }

        public string ossKey { get; set; }

        /// <summary>
        /// 获取签名
        /// </summary>
        /// <returns></returns>
        public string GetSign()
        {

            string str = "noncestr=" + noncestr + "&timestamp=" + timestamp + "&key=" + salt;
            str = GetMD5WithString(str).ToUpper();
            return str;
        }

        /// <summary>
        /// 还有生成加密随机串
        /// </summary>
        /// <returns></returns>
       public string GetNoncestr() {

            // A GUID without hyphens is exactly 32 hex characters, so Substring keeps all of it.
            return System.Guid.NewGuid().ToString().Replace("-","").Substring(0,32);
        }

       /// <summary>
       /// 获取MD5加密实例
       /// </summary>
       /// <param name="source"></param>
       /// <returns></returns>
        public string GetMD5WithString(string source)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] sor = Encoding.UTF8.GetBytes(source);
            byte[] result = md5.ComputeHash(sor, 0, sor.Length);
            md5.Clear();
            string destString = string.Empty;
            for (int i = 0; i < result.Length; i++)
            {
                // Convert.ToString with base 16 drops a leading zero, so PadLeft turns 0x0A into
                // "0a" and keeps two lowercase characters per byte.
                destString = destString + Convert.ToString(result[i], 16).PadLeft(2, '0');
            }
            // Sixteen bytes already give 32 characters, so this padding never changes the string.
            destString = destString.PadLeft(32, '0');
            return destString;
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public string GetTimeStamp()
        {

            // Counts seconds since the Unix epoch from the UTC time in DateTime.UtcNow, and
            // Convert.ToInt64 rounds the fractional part.
            return Convert.ToInt64((DateTime.UtcNow -new DateTime(1970,1,1,0,0,0,0)).TotalSeconds).ToString();
        }
    }
}
