/*
 * Builds the envelope for every analytics event. It holds a standard block of user, app, device
 * and geo details, plus a session id, event name, timestamp and the caller's parameters. The
 * standard block is built once, at the first event, and reused. So the VIP flag, campaign tags and
 * hardware details all reflect that moment. Init must run first, or the package fields are null
 * and the install times are 0.
 */
using CommonLibrary;
using CommonLibrary.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NetPowAnalysis.Analysis
{
    public class AnalysisData
    {
        private static string _packageName;
        private static string _packageChannel;
        private static string _packageVersion;
        /// <summary>
        /// A new GUID each time the process starts. It is sent as "s" on every event.
        /// </summary>
        private static string SessionID = Guid.NewGuid().ToString();
        /// <summary>
        /// Unix milliseconds from UserConfig. TrackManager reads this field directly for purchase
        /// parameters.
        /// </summary>
        internal static long _firstInstall;
        internal static long _lastUpdate;
        /// <summary>
        /// Starts at 0, so the first event carries totalCount "1".
        /// </summary>
        private static int TotalEventCount = 0;
        /// <summary>
        /// Null until the first event that builds it whole, then kept for the life of the process.
        /// </summary>
        private static Dictionary<string, object> StandardData;

        public static void Init(string packageName, string packageChannel, string packageVersion)
        {
            _packageName = packageName;
            _packageChannel = packageChannel;
            _packageVersion = packageVersion;
            _firstInstall = UserConfig.Instance.GetFirstInstallTime();
            _lastUpdate = UserConfig.Instance.GetUpdateTime();
        }

        private static Dictionary<string, object> GetAppInfoData()
        {
            Dictionary<string, object> appInfo = new Dictionary<string, object>();
            appInfo.Add("ad", _packageName);
            appInfo.Add("av", _packageVersion);
            // av and vc carry the same version string.
            appInfo.Add("vc", _packageVersion);
            appInfo.Add("ns", _packageChannel);
            appInfo.Add("fa", _packageChannel);//应用市场
            appInfo.Add("g", "true");
            // If Init has not run, _packageName is null and Encoding.UTF8.GetBytes throws here.
            appInfo.Add("sm", GetMD5WithString(_packageName));

            return appInfo;
        }

        /// <summary>
        /// 获取用户信息数据
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, object> GetUserInfoData()
        {
            try
            {
                Dictionary<string, object> userInfo = new Dictionary<string, object>();

                // The first access to LocalInfoReader.Instance runs all its WMI and registry
                // reads, so the first event pays that cost.
                userInfo.Add("ip", LocalInfoReader.Instance.IPAddress);

                // Only tags that are present are copied, and keywordId is sent under the key
                // "kid".
                if (TrackManager.SemDic != null)
                {
                    if (TrackManager.SemDic.ContainsKey("keywordId"))
                    {
                        userInfo.Add("kid", TrackManager.SemDic["keywordId"]);
                    }

                    if (TrackManager.SemDic.ContainsKey("creativeid"))
                    {
                        userInfo.Add("creativeid", TrackManager.SemDic["creativeid"]);
                    }

                    if (TrackManager.SemDic.ContainsKey("groupid"))
                    {
                        userInfo.Add("groupid", TrackManager.SemDic["groupid"]);
                    }

                    if (TrackManager.SemDic.ContainsKey("planid"))
                    {
                        userInfo.Add("planid", TrackManager.SemDic["planid"]);
                    }

                    if (TrackManager.SemDic.ContainsKey("qhclickid"))
                    {
                        userInfo.Add("qhclickid", TrackManager.SemDic["qhclickid"]);
                    }

                    if (TrackManager.SemDic.ContainsKey("pageVersion"))
                    {
                        userInfo.Add("pageVersion", TrackManager.SemDic["pageVersion"]);
                    }

                }
                userInfo.Add("v", TrackManager.Instance.IsVip);

                return userInfo;
            }
            catch (Exception)
            {
                // The fallback keeps ip and v and drops all campaign tags.
                return new Dictionary<string, object> 
                { 
                    { "ip", LocalInfoReader.Instance.IPAddress },
                    { "v", TrackManager.Instance.IsVip }
                };
            }
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, object> GetDeviceInfoData()
        {
            Dictionary<string, object> deviceInfo = new Dictionary<string, object>();
            // d, o and w all carry the same MACAddress value.
            deviceInfo.Add("d", LocalInfoReader.Instance.MACAddress);
            deviceInfo.Add("o", LocalInfoReader.Instance.MACAddress);
            deviceInfo.Add("w", LocalInfoReader.Instance.MACAddress);
            deviceInfo.Add("c", LocalInfoReader.Instance.Category);
            deviceInfo.Add("os", LocalInfoReader.Instance.OS);
            deviceInfo.Add("ov", LocalInfoReader.Instance.OSVersion);
            deviceInfo.Add("lg", LocalInfoReader.Instance.Language);
            deviceInfo.Add("db", LocalInfoReader.Instance.DeviceBrand);
            deviceInfo.Add("dm", LocalInfoReader.Instance.DeviceModels);
            deviceInfo.Add("pm", LocalInfoReader.Instance.PhysicalMemory);
            deviceInfo.Add("sh", LocalInfoReader.Instance.ScreenHeight);
            deviceInfo.Add("sw", LocalInfoReader.Instance.ScreenWidth);
            deviceInfo.Add("s", "2");
            // The stored install and update times from Init, in Unix milliseconds.
            deviceInfo.Add("fi", _firstInstall);
            deviceInfo.Add("lu", _lastUpdate);
            deviceInfo.Add("biosUuid", LocalInfoReader.Instance.Uuid);
            deviceInfo.Add("cpuId", LocalInfoReader.Instance.CpuId);
            deviceInfo.Add("machineGuid", LocalInfoReader.Instance.MachineGUID);

            return deviceInfo;
        }

        /// <summary>
        /// 获取地理信息
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, object> GetGeoInfoData()
        {
            Dictionary<string, object> geoInfo = new Dictionary<string, object>();
            geoInfo.Add("z", LocalInfoReader.Instance.TimeZone);
            geoInfo.Add("c", LocalInfoReader.Instance.Country);

            return geoInfo;
        }

        /// <summary>
        /// 获取标准数据
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, object> GetStandardData()
        {
            if (StandardData == null)
            {
                // Kept only once every part is built, so an event before Init caches nothing.
                var standardData = new Dictionary<string, object>();
                standardData.Add("u", GetUserInfoData());
                standardData.Add("a", GetAppInfoData());
                standardData.Add("d", GetDeviceInfoData());
                // Each char is cast to byte, keeping only its low 8 bits, then the bytes are
                // Base64-encoded. For example, "AB" gives bytes 65 and 66, which encode as "QUI=".
                standardData.Add("id", Convert.ToBase64String((LocalInfoReader.Instance.MACAddress + _packageName).Select(v => (byte)v).ToArray()));
                standardData.Add("c", _packageChannel);
                standardData.Add("g", GetGeoInfoData());
                StandardData = standardData;
            }

            return StandardData;
        }

        /// <summary>
        /// Changes the caller's dictionary in place. The third event in a process gets totalCount
        /// "3", overwriting any value the caller set.
        /// </summary>
        public static Dictionary<string, object> GetAnalysisData(string eventName, Dictionary<string, object> eventParams)
        {
            TotalEventCount += 1;

            eventParams["active_tag"] = "no";
            eventParams["totalCount"] = TotalEventCount.ToString();

            // A shallow copy, so per-event keys never enter the cache. Without it, the second
            // event's Add("s") would throw for a duplicate key. The nested dictionaries are still
            // shared.
            var standardData = new Dictionary<string, object>(GetStandardData());
            standardData.Add("s", SessionID);
            standardData.Add("en", eventName);
            // Seconds here, while install_time and last_update_time in the parameters are
            // milliseconds.
            long curTime = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
            standardData.Add("et", curTime);
            standardData.Add("ep", eventParams);

            return standardData;
        }

        public static string GetMD5WithString(string source)
        {
            // Use input string to calculate MD5 hash
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(source);
            byte[] hashBytes = md5.ComputeHash(inputBytes, 0, inputBytes.Length);
            md5.Clear();

            string result = string.Empty;
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // Convert.ToString with base 16 gives lowercase hex without leading zeros, so the
                // byte 10 gives "a", which is padded to "0a".
                result += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
            }
            result = result.PadLeft(32, '0');
            
            return result;
        }
    }
}
