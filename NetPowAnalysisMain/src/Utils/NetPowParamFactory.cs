/*
 * Builds every message TorlaVexHelp and PostClient send. The envelope is filled from what the host
 * gave NetPowAnalysisManager.Init (app name, channel, version), from NetPowAnalysis's LocalInfoReader (device,
 * IP, locale) and from NetPowAnalysis's UserConfig (install and update times), the same sources NetPowAnalysis uses for
 * its own envelope. Each builder then sets the payload ("ep") for its event. UserAngle holds extra
 * user fields that PostClient merges into "u" at send time.
 */
using NetPowAnalysis;
using NetPowAnalysis.Analysis;
using NetPowAnalysisMain.MsgModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static NetPowAnalysisMain.MsgModels.PurchaseEventParamModel;

namespace NetPowAnalysisMain.Utils
{
    public class NetPowParamFactory
    {
        private static NetPowParamFactory instance;

        /// <summary>
        /// Lazily created, so builders work before Init; their messages then carry no app details.
        /// </summary>
        public static NetPowParamFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NetPowParamFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Set by NetPowAnalysisManager.Init. TorlaVexHelp.ReportPurchase drops calls until then.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Extra user fields (e.g. campaign tags) sent inside "u" of every message.
        /// </summary>
        public static Dictionary<string, object> UserAngle = new Dictionary<string, object>();

        /// <summary>
        /// A new GUID each time the process starts, sent as "s".
        /// </summary>
        private static readonly string SessionID = Guid.NewGuid().ToString();
        private static long totalCount = 0;

        private string appName;
        private string channelName;
        private string appVersion;

        internal void Init(string appName, string channelName, string appVersion)
        {
            this.appName = appName;
            this.channelName = channelName;
            this.appVersion = appVersion;
            IsInitialized = true;
        }

        public NetPowAnalysisParamModel SendInstall_CustomEventProperty(string eventName, string location, string installTime)
        {
            return CreateModel(eventName, new PageEventParamModel { Location = location, customProperty = installTime, TotalCount = NextCount() });
        }

        public NetPowAnalysisParamModel GetModelByNewCustomEventProperty(string eventName, string location, string actionType, string status, string failReason)
        {
            return CreateModel(eventName, new PageEventParamModel { Location = location, ActionType = actionType, Statue = status, FailReason = failReason, TotalCount = NextCount() });
        }

        /// <summary>
        /// location names the event ("登录状态"); eventLocation is where it happened.
        /// </summary>
        public NetPowAnalysisParamModel GetModelByLoginEventProperty(string location, string eventLocation, string statue)
        {
            return CreateModel(location, new PageEventParamModel { Location = eventLocation, Statue = statue, TotalCount = NextCount() });
        }

        /// <summary>
        /// The click message PostClient derives from a page or VIP purchase event, sent as the
        /// button-click event that TorlaVexHelp.SendCustonPointsByButton also sends.
        /// </summary>
        public NetPowAnalysisParamModel GetButton_Click_CustomEventProperty(string location, string actionType, string statue)
        {
            return CreateModel("按钮点击事件", new PageEventParamModel { Location = location, ActionType = actionType, Statue = statue, TotalCount = NextCount() });
        }

        /// <summary>
        /// Sent as "Notification" with the purchase fields NetPowAnalysis sends for the same purchase.
        /// </summary>
        public NetPowAnalysisParamModel GetModelByPurchase(PurchaseCategory category, int amount, string unit, string channel, string orderNo, bool suc, string purchaseSource, string purchaseContent)
        {
            var purchase = new PurchaseEventParamModel
            {
                PurchaseAmount = amount,
                PurchaseLength = category.ToString(),
                PurchaseUnit = unit,
                PurchaseTime = 1,
                PurchaseState = suc ? "success" : "cancel",
                PurchaseSource = purchaseSource,
                PurchaseMode = channel,
                PurchaseType = "normal",
                PurchaseOrder = orderNo,
                InstallTime = UserConfig.Instance.GetFirstInstallTime(),
                LastUpdateTime = UserConfig.Instance.GetUpdateTime(),
                PurchaseContent = purchaseContent,
                SerialNo = amount,
                TotalCount = NextCount(),
            };
            return CreateModel("Notification", purchase);
        }

        private static long NextCount()
        {
            return Interlocked.Increment(ref totalCount);
        }

        private NetPowAnalysisParamModel CreateModel(string eventName, IEventParamModel eventParam)
        {
            LocalInfoReader reader = ReadLocalInfo();
            return new NetPowAnalysisParamModel
            {
                // As NetPowAnalysis's "id": the low byte of each char of MAC and app name, in Base64.
                UserID = Convert.ToBase64String((reader.MACAddress + appName).Select(v => (byte)v).ToArray()),
                UserInfo = new NetPowAnalysisParamModel.UserInfoModel { UserIP = reader.IPAddress },
                AppInfo = new NetPowAnalysisParamModel.AppInfoModel
                {
                    AppName = appName,
                    AppVersionName = appVersion,
                    AppVersionCode = appVersion,
                    InstallSource = channelName,
                    FirstActiveChannelName = channelName,
                    IsGenuine = true,
                    // As NetPowAnalysis's "sm"; before Init there is no app name to hash.
                    SignMd5 = appName == null ? null : AnalysisData.GetMD5WithString(appName),
                },
                ChannelName = channelName,
                DeviceInfo = new NetPowAnalysisParamModel.DeviceInfoModel
                {
                    DeviceID = reader.MACAddress,
                    OAID = reader.MACAddress,
                    WMDeviceID = reader.MACAddress,
                    Category = reader.Category,
                    OS = reader.OS,
                    OSVersion = reader.OSVersion,
                    Language = reader.Language,
                    DeviceBrand = reader.DeviceBrand,
                    DeviceModels = reader.DeviceModels,
                    PhysicalMemory = reader.PhysicalMemory,
                    ScreenHeight = reader.ScreenHeight,
                    ScreenWidth = reader.ScreenWidth,
                    ScreenResolution = reader.ScreenResolution,
                    FirstInstall = UserConfig.Instance.GetFirstInstallTime(),
                    LastUpdate = UserConfig.Instance.GetUpdateTime(),
                    BIOSUUID = reader.Uuid,
                    CpuId = reader.CpuId,
                    MachineGUID = reader.MachineGUID,
                },
                SessionID = SessionID,
                EventName = eventName,
                EventTime = DateTimeOffset.Now.ToUnixTimeSeconds(),
                EventParam = eventParam,
                GeoInfo = new NetPowAnalysisParamModel.GeoInfoModel { Zone = reader.TimeZone, Country = reader.Country },
            };
        }

        /// <summary>
        /// LocalInfoReader keeps what it read even when its first read throws (where WMI is
        /// missing), so a second access gives those values.
        /// </summary>
        private static LocalInfoReader ReadLocalInfo()
        {
            try
            {
                return LocalInfoReader.Instance;
            }
            catch (Exception)
            {
                return LocalInfoReader.Instance;
            }
        }
    }
}
