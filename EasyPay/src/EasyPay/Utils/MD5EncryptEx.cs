/*
 * Encrypts the coupon file kept on this machine: AES with a key and IV derived by MD5 from a fixed
 * passphrase; the text is stored as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace EasyPay.Utils
{
    public static class MD5EncryptEx
    {
        private const string Passphrase = "PDFConvert.Coupons";

        private static Aes Create()
        {
            var aes = Aes.Create();
            using (var md5 = MD5.Create())
            {
                aes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(Passphrase));
                aes.IV = md5.ComputeHash(aes.Key);
            }
            return aes;
        }

        public static string Encrypt(string text)
        {
            using (var aes = Create())
            using (var encryptor = aes.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string Decrypt(string text)
        {
            using (var aes = Create())
            using (var decryptor = aes.CreateDecryptor())
            {
                var bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
