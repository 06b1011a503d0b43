/*
 * Holds the token, falseName and userInfo strings as one process-wide instance, stored as XML
 * under the user's roaming application-data folder. The static constructor loads it on first use
 * of the type. InitialConfig reads the file, or writes and returns an empty default when the file
 * is missing. Callers change Instance's properties and then call SaveConfig to overwrite the file.
 * Reload drops unsaved changes by reading the file again.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace EasyPay.Config
{
    /// <summary>
    /// 个性化设置
    /// </summary>
    public class UserInfoConfig
    {
        public string token { get; set; }

        public string falseName { get; set; }

        public string userInfo { get; set; }

        private static readonly string ConfigPath;
        private static UserInfoConfig _instance;

        public static UserInfoConfig Instance
        {
            get;
            set;
        }

        static UserInfoConfig()
        {
            ConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LantanexPDF", "UserInfo.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            Instance = InitialConfig();
        }

        /// <summary>
        /// 初始化个性化设置
        /// </summary>
        public static UserInfoConfig InitialConfig()
        {
            try
            {
                if (!File.Exists(ConfigPath))
                {
                    return GetDefaultSettingConfig();
                }
                else
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserInfoConfig));
                    using (FileStream fs = File.OpenRead(ConfigPath))
                    {
                        return (UserInfoConfig)xmlSerializer.Deserialize(fs);
                    }
                }
            }
            catch (Exception)
            {
                // Any read or parse failure, such as a corrupt file, falls back to a fresh
                // default, and that default also overwrites the bad file on disk.
                return GetDefaultSettingConfig();
            }
        }

        /// <summary>
        /// 保存个性化设置
        /// </summary>
        public static void SaveConfig()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserInfoConfig));
            // File.Create truncates an existing file, so each save rewrites the whole instance.
            using (FileStream fs = File.Create(ConfigPath))
            {
                xmlSerializer.Serialize(fs, Instance);
            }
        }

        /// <summary>
        /// 获取默认个性化设置
        /// </summary>
        private static UserInfoConfig GetDefaultSettingConfig()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserInfoConfig));
            UserInfoConfig config = new UserInfoConfig();
            using (FileStream fs = File.Create(ConfigPath))
            {
                xmlSerializer.Serialize(fs, config);
            }
            return config;
        }

        /// <summary>
        /// 重新读取配置
        /// </summary>
        public static void Reload()
        {
            Instance = InitialConfig();
        }

    }
}
