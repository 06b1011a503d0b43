/*
 * Builds request signatures from a parameter set. FilterPara's dictionary is what CreateLinkString
 * joins into a key=value string. That string can be hashed with an app secret by CreateSign or
 * signed with an RSA private key by Sign. Sign uses RSAPrivateKeyJava2DotNet to turn a base64 key
 * into the XML form the .NET provider loads, and the class keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System.Security.Cryptography;
using System.IO;

namespace WellaRex.BrileZo.ApiSign
{
    public class SignCore
    {
        /// <summary>
        /// 除去数组中的空值和签名参数
        /// </summary>
        /// <param name="dicArrayPre">签名参数组</param>
        /// <returns>去掉空值与签名参数后的新签名参数组</returns>
        public static Dictionary<string, string> FilterPara(SortedDictionary<string, string> dicArrayPre)
        {
            Dictionary<string, string> dicArray = new Dictionary<string, string>();
            // Entries are copied in the input's sorted key order. The key check ignores case, so
            // "Sign" and "SIGN" are dropped too, as are null and empty values.
            foreach (KeyValuePair<string, string> temp in dicArrayPre)
            {
                if (temp.Key.ToLower() != "sign" &&
                    !string.IsNullOrEmpty(temp.Value))
                {
                    dicArray.Add(temp.Key, temp.Value);
                }
            }

            return dicArray;
        }

        /// <summary>
        /// 把数组所有元素，按照“参数=参数值”的模式用“&amp;”字符拼接成字符串
        /// </summary>
        /// <param name="dicArray">需要拼接的数组</param>
        /// <returns>拼接完成以后的字符串</returns>
        public static string CreateLinkString(Dictionary<string, string> dicArray)
        {
            StringBuilder prestr = new StringBuilder();
            foreach (KeyValuePair<string, string> temp in dicArray)
            {
                // Only values are percent-encoded and keys go in as they are, so {a:"1 2", b:"x"}
                // gives "a=1%202&b=x&" before the trim below. An empty dictionary ends as "".
                prestr.Append(temp.Key + "=" + Uri.EscapeDataString(temp.Value) + "&");
            }

            return prestr.ToString().TrimEnd('&');
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="prestr">需要加密的字符串</param>
        /// <param name="appSecret">需要拼接的密钥</param>
        /// <param name="charset">编码格式</param>
        /// <returns>MD5加密后的数据</returns>
        public static string CreateSign(string prestr, string appSecret, string charset = "utf-8")
        {
            // The secret is appended straight after prestr, and no separator is added here.
            prestr = prestr + "secret=" + appSecret;

            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = md5.ComputeHash(System.Text.Encoding.GetEncoding(charset).GetBytes(prestr));

                // BitConverter gives dash-separated hex pairs, so removing the dashes leaves the
                // 32-character hex form of the 16-byte digest.
                string sign = BitConverter.ToString(bytes);
                sign = sign.Replace("-", "");
                return sign.ToUpper();
            }
        }

        /// <summary>
        /// 对内容进行签名
        /// </summary>
        public static string Sign(string contentForSign, string privateKey)
        {
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider())
            {
                string privatekeys = RSAPrivateKeyJava2DotNet(privateKey);
                // The key is converted again on every call, and FromXmlString needs the XML built
                // by RSAPrivateKeyJava2DotNet.
                provider.FromXmlString(privatekeys);
                // The content is hashed as UTF-8 with SHA-256 and PKCS#1 v1.5 padding, and the
                // signature is returned as base64.
                return Convert.ToBase64String(provider.SignData(Encoding.UTF8.GetBytes(contentForSign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
        }

        public static string RSAPrivateKeyJava2DotNet(string privateKey)
        {
            // The input must be base64 of a DER private key that the factory reads as RSA with CRT
            // values, and any other key type fails this cast.
            RsaPrivateCrtKeyParameters privateKeyParam =
                (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey));

            return string.Format(@"<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent><P>{2}</P><Q>{3}</Q><DP>{4}</DP><DQ>{5}</DQ><InverseQ>{6}</InverseQ><D>{7}</D></RSAKeyValue>",
                Convert.ToBase64String(privateKeyParam.Modulus.ToByteArrayUnsigned()),
                Convert.ToBase64String(privateKeyParam.PublicExponent.ToByteArrayUnsigned()),
                Convert.ToBase64String(privateKeyParam.P.ToByteArrayUnsigned()),
                Convert.ToBase64String(privateKeyParam.Q.ToByteArrayUnsigned()),
                Convert.ToBase64String(privateKeyParam.DP.ToByteArrayUnsigned()),
                Convert.ToBase64String(privateKeyParam.DQ.ToByteArrayUnsigned()),
                Convert.ToBase64String(privateKeyParam.QInv.ToByteArrayUnsigned()),
                Convert.ToBase64String(privateKeyParam.Exponent.ToByteArrayUnsigned()));
        }
    }
}
