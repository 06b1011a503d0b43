using Newtonsoft.Json;
using TorlaVex.Account.Model;
using System;
using System.IO;
using System.Text;

namespace TorlaVex.Account.Utility
{
    /// <summary>
    /// Account cache data helper
    /// </summary>
    internal class AccountCacheDataHelper
    {
        readonly string appPackageName = "";
        readonly static string cacheDir = "TorlaVexCacheData";
        readonly static string cacheFile = "torlavex.dat";
        public AccountCacheDataHelper(string appPackageName)
        {
            this.appPackageName = appPackageName;
        }

        private string cacheFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create),
                cacheDir, appPackageName,
                cacheFile);

        /// <summary>
        /// Determine whether the cache contains cached data
        /// </summary>
        /// <returns></returns>
        private bool IsCacheDataExist()
        {
            //Cache root directory information
            var cacheRootDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!Directory.Exists(cacheRootDir))
            {
                return false;
            }

            //Cache directory information
            var cacheDataDir = Path.Combine(cacheRootDir, cacheDir, appPackageName);
            if (!Directory.Exists(cacheDataDir))
            {
                return false;
            }

            //Cache file information
            var cacheData = Path.Combine(cacheRootDir, cacheDir, appPackageName, cacheFile);
            if (!File.Exists(cacheData))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decrypt string
        /// </summary>
        /// <param name="encrString"></param>
        /// <returns></returns>
        private string DecryptString(string encrString)
        {
            byte[] b;
            string decrypted;
            try
            {
                b = Convert.FromBase64String(encrString);
                decrypted = Encoding.UTF8.GetString(b);
            }
            catch (FormatException fe)
            {
                decrypted = "";
            }
            return decrypted;
        }

        /// <summary>
        /// encrypt string
        /// </summary>
        /// <param name="strEncrypted"></param>
        /// <returns></returns>
        static private string EnryptString(string strEncrypted)
        {
            byte[] b = Encoding.UTF8.GetBytes(strEncrypted);
            string encrypted = Convert.ToBase64String(b);
            return encrypted;
        }

        /// <summary>
        /// Deserialize into account information
        /// </summary>
        /// <param name="jsonAccountInfo"></param>
        /// <returns></returns>
        static private AccountInfo StringToAccountInfo(string jsonAccountInfo)
        {
            var info = JsonConvert.DeserializeObject<AccountInfo>(jsonAccountInfo);
            if(info == null || (DateTime.Now - info.CacheTime).TotalDays > 7)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<AccountInfo>(jsonAccountInfo);
        }

        /// <summary>
        /// Serialized account information
        /// </summary>
        /// <param name="accountInfo"></param>
        /// <returns></returns>
        static private string AccountInfoToString(AccountInfo accountInfo)
        {
            var jsonAccountInfo = JsonConvert.SerializeObject(accountInfo);
            return jsonAccountInfo;
        }

        /// <summary>
        /// Get the account from the cache, and return null if there is none.
        /// </summary>
        /// <param name="appPackagename"></param>
        /// <returns></returns>
        public AccountInfo GetAccountFromCache(string appPackagename)
        {
            if (!IsCacheDataExist())
            {
                return null;
            }

            var str = File.ReadAllText(cacheFilePath, Encoding.UTF8);
            var decrStr = DecryptString(str);
            return StringToAccountInfo(decrStr);
        }

        /// <summary>
        /// Save or update account cache information
        /// </summary>
        /// <param name="info"></param>
        public void SaveOrUpdateAccountInfo(AccountInfo info)
        {
            if (!IsCacheDataExist())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cacheFilePath));
            }
            var accountInfoStr = AccountInfoToString(info);  //Account information
            var encrypeStr = EnryptString(accountInfoStr);  //Account information (encoded)
            File.WriteAllText(cacheFilePath, encrypeStr, Encoding.UTF8);
        }

        /// <summary>
        /// Cleare account cache information
        /// </summary>
        public void DeleteAccountInfo()
        {
            if(File.Exists(cacheFilePath))
                File.Delete(cacheFilePath);
        }
    }
}
