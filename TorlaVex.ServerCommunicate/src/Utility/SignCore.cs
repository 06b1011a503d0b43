/*
 * Prepares request signatures: FilterPara drops any "sign" key and every null or empty value,
 * CreateLinkString joins the rest into key=value pairs separated by &, and CreateSign appends the
 * secret and returns an uppercase MD5 hex digest. Sign is a separate RSA path:
 * RSAPrivateKeyJava2DotNet converts a base64 private key into .NET XML, and Sign uses it to
 * produce a base64 SHA256withRSA signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using System.IO;

namespace TorlaVex.ServerCommunicate.Utility
{
    class SignCore
    {
        public static Dictionary<string, string> FilterPara(SortedDictionary<string, string> dicArrayPre)
        {
            Dictionary<string, string> dicArray = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> temp in dicArrayPre)
            {
                // ToLower makes "Sign" and "SIGN" excluded too, so an existing signature never
                // feeds into its own hash.
                if (temp.Key.ToLower() != "sign" && !string.IsNullOrEmpty(temp.Value))
                {
                    dicArray.Add(temp.Key, temp.Value);
                }
            }

            return dicArray;
        }

        public static string CreateLinkString(Dictionary<string, string> dicArray)
        {
            StringBuilder prestr = new StringBuilder();
            foreach (KeyValuePair<string, string> temp in dicArray)
            {
                // Only values are percent-escaped and keys go in raw, so a value of "a b" becomes
                // "a%20b".
                prestr.Append(temp.Key + "=" + Uri.EscapeDataString(temp.Value) + "&");
            }

            // Removes the trailing separator; an empty dictionary yields an empty string.
            return prestr.ToString().TrimEnd('&');
        }

        public static string CreateSign(string prestr, string appSecret, string charset = "utf-8")
        {
            // The secret pair is concatenated directly and no & is added here, so the separator
            // depends on the string the caller passes.
            prestr = prestr + "secret=" + appSecret;
            using (MD5 md5 = MD5.Create()) //实例化MD5加密服务提供程序
            {
                byte[] result = md5.ComputeHash(Encoding.GetEncoding(charset).GetBytes(prestr));
                string sign = BitConverter.ToString(result);
                // BitConverter gives hyphenated pairs such as "0A-1B"; removing the hyphens leaves
                // the 32 hex characters of the 16-byte digest.
                return sign.Replace("-", "").ToUpper();
            }
        }

        /// <summary>
        /// RSA签名
        /// </summary>
        /// <param name="contentForSign">待签名字符串</param>
        /// <param name="privateKey">bas64之后的私钥（java版）</param>
        /// <returns>签名</returns>
        public static string Sign(string contentForSign, string privateKey)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                //这里会将Java版的私钥转成xml
                string privatekey = RSAPrivateKeyJava2DotNet(privateKey);
                rsa.FromXmlString(privatekey);

                //SHA256withRSA
                var result = rsa.SignData(Encoding.UTF8.GetBytes(contentForSign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// 将Java私钥转成.Net Xml格式的
        /// </summary>
        /// <param name="privateKey"></param>
        /// <returns></returns>
        public static string RSAPrivateKeyJava2DotNet(string privateKey)
        {
            var pkParameters = Org.BouncyCastle.Security.PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey));

           // The cast throws if the decoded key is not an RSA private key with CRT parameters.
           var  bcRsa = (Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)pkParameters;
            using (var  rsa = Org.BouncyCastle.Security.DotNetUtilities.ToRSA(bcRsa))
            {
                // Passing true includes the private parameters, which Sign needs after
                // FromXmlString.
                return rsa.ToXmlString(true);
            }
        }
    }

}
