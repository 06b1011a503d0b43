/*
 * Keeps per-user launch statistics in an XML file under the roaming application data folder. Also
 * gives install and update timestamps in Unix milliseconds. The static constructor loads or
 * creates the single Instance before any member is used. UserLaunchedApp updates the counters and
 * writes them back through SaveConfig, which always serializes Instance. The first install time is
 * kept in the application settings store, not the XML file. The update time comes from the app
 * folder's last write time.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using NetPowAnalysis.Properties;


namespace NetPowAnalysis
{
    public class UserConfig
    {
        /// <summary>
        /// Ends in a backslash so file names can be appended directly.
        /// </summary>
        private static readonly string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\LantanexPDF\\";
        public static string FreeConfigName = "UserConfig.xml";
        public string FirstLaunchTime { get; set; }

        public int LaunchDays { get; set; }

        public int LaunchTimes { get; set; }
        public string LastLaunchDate { get; set; }

        public int VisitVipTimes { get; set; }

        /// <summary>
        /// SaveConfig always writes this object, so UserLaunchedApp only persists its changes when
        /// it is called on Instance.
        /// </summary>
        public static UserConfig Instance { get; set; }

        /// <summary>
        /// Private fields, so XmlSerializer does not write them. 0 means not read yet, and each is
        /// cached per object after its first read.
        /// </summary>
        private long firstInstallTime = 0;
        private long updateTime = 0;

        static UserConfig()
        {
            Instance = InitialConfig();
        }

        public void UserLaunchedApp()
        {            
            // Counts every launch. LaunchDays counts only distinct calendar days.
            LaunchTimes += 1;

            if (LastLaunchDate == null)
            {
                LastLaunchDate = DateTime.Now.ToString();
                LaunchDays += 1;
            }
            else
            {
                DateTime time = Convert.ToDateTime(LastLaunchDate);
                DateTime now = DateTime.Now;

                // Only a later calendar day counts. A last launch at 23:59 and now at 00:01 the
                // next day adds one. A later launch on the same day, or a clock set back, adds
                // nothing.
                if (now.CompareTo(time) > 0 && now.Date > time.Date)
                {
                    LastLaunchDate = now.ToString();
                    LaunchDays += 1;
                }
            }

            SaveConfig();
        }

        /// <summary>
        /// Returns true while at most one launch day is counted, or when LastLaunchDate is empty or
        /// not in the past.
        /// </summary>
        public bool IsNewUser()
        {
            if (LaunchDays <= 1)
            {
                return true;
            }
            else
            {
                if (string.IsNullOrEmpty(LastLaunchDate))
                {
                    return true;
                }

                DateTime now = DateTime.Now;
                DateTime time = Convert.ToDateTime(LastLaunchDate);

                if (now.CompareTo(time) <= 0)
                {
                    return true;
                }
            }

            return false;
        }
        
        public long GetFirstInstallTime()
        {
            // If no DateTime is stored yet, the current time is saved. So the first call in the
            // first run fixes the install time for all later runs.
            if (firstInstallTime <= 0)
            {
                Settings settings = NetPowAnalysis.Properties.Settings.Default;

                // The setting has no default, so an unsaved one reads as DateTime.MinValue.
                object setValue = settings["FirstInstallTime"];
                if (!(setValue is DateTime) || (DateTime)setValue == DateTime.MinValue)
                {
                    settings["FirstInstallTime"] = DateTime.Now;

                    settings.Save();
                    // The store keeps whole seconds: read back what was saved, as later runs do.
                    settings.Reload();
                }

                // A local DateTime gets the local offset, so the result is milliseconds since the
                // Unix epoch in UTC.
                firstInstallTime = new DateTimeOffset(Convert.ToDateTime(settings["FirstInstallTime"])).ToUnixTimeMilliseconds();
            }
            
            return firstInstallTime;
        }

        public long GetUpdateTime()
        {
            if (updateTime <= 0)
            {
                // The folder's last write time changes when entries directly inside it are added,
                // removed or renamed.
                string appPath = AppDomain.CurrentDomain.BaseDirectory;
                DirectoryInfo dirInfo = new DirectoryInfo(appPath);
                updateTime = new DateTimeOffset(dirInfo.LastWriteTime).ToUnixTimeMilliseconds();
            }            

            return updateTime;
        }

        /// <summary>
        /// A missing file, or any read or parse error, gives a fresh default that also overwrites
        /// the file.
        /// </summary>
        public static UserConfig InitialConfig()
        {
            try
            {
                if (!File.Exists(AppDataPath + FreeConfigName))
                {
                    return GetDefaultSettingConfig();
                }

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserConfig));
                using (FileStream fs = File.OpenRead(AppDataPath + FreeConfigName))
                {
                    return (UserConfig)xmlSerializer.Deserialize(fs);
                }
            }
            catch (Exception)
            {
                return GetDefaultSettingConfig();
            }
        }

        public static void SaveConfig()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserConfig));
            // File.Create empties any existing file before the XML is written.
            using (FileStream fs = File.Create(AppDataPath + FreeConfigName))
            {
                xmlSerializer.Serialize(fs, UserConfig.Instance);
            }
        }

        private static UserConfig GetDefaultSettingConfig()
        {
            // Creates the folder first so File.Create does not fail on the first run.
            Directory.CreateDirectory(AppDataPath);

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserConfig));

            var config = new UserConfig();
            // Uses a fixed format, unlike LastLaunchDate, which uses the current culture.
            config.FirstLaunchTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            using (FileStream fs = File.Create(AppDataPath + FreeConfigName))
            {
                xmlSerializer.Serialize(fs, config);
            }

            return config;
        }
    }
}
