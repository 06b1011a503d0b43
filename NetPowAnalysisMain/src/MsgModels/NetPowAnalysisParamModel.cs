/*
 * Defines the message uploaded for every analytics event, plus nested user, app, device and geo
 * models. JsonProperty gives each member a short key, such as "u", "d" or "ep". Send turns the
 * object into a dictionary keyed this way, and CoverOrSaveStringToFile edits its "ep" and "en"
 * entries. Most setters are internal, so only code in this assembly fills them.
 */
using Newtonsoft.Json;

namespace NetPowAnalysisMain.MsgModels
{
    /// <summary>
    /// 埋点数据-消息模型
    /// </summary>
    [JsonObject]
    public class NetPowAnalysisParamModel
    {
        /// <summary>
        /// Top-level "id". UserInfoModel also uses "id", but inside the nested "u" object, so the
        /// two do not clash.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string UserID { get; internal set; }

        /// <summary>
        /// Public setter. Send writes IsVip and Type on this object before each upload attempt.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public UserInfoModel UserInfo { get; set; }

        [JsonProperty(PropertyName = "a")]
        public AppInfoModel AppInfo { get; internal set; }

        [JsonProperty(PropertyName = "c")]
        public string ChannelName { get; set; }

        [JsonProperty(PropertyName = "d")]
        public DeviceInfoModel DeviceInfo { get; internal set; }

        [JsonProperty(PropertyName = "s")]
        public string SessionID { get; internal set; }

        [JsonProperty(PropertyName = "en")]
        public string EventName { get; internal set; }

        [JsonProperty(PropertyName = "et")]
        public long EventTime { get; internal set; }

        /// <summary>
        /// Typed as an interface, so the serialized keys come from the runtime payload class.
        /// PostClient also branches on that runtime type to decide on Health handling and derived
        /// messages.
        /// </summary>
        [JsonProperty(PropertyName = "ep")]
        public IEventParamModel EventParam { get; set; }

        [JsonProperty(PropertyName = "g")]
        public GeoInfoModel GeoInfo { get; internal set; }
        /// <summary>
        /// 用户信息模型
        /// </summary>
        public class UserInfoModel
        {
            /// <summary>
            /// LoginID and VIPDuration have no setter, and the class has no constructor, so nothing
            /// here assigns them and they serialize as null.
            /// </summary>
            [JsonProperty(PropertyName = "id")]
            public string LoginID { get; }

            [JsonProperty(PropertyName = "ip")]
            public string UserIP { get; set; }

            [JsonProperty(PropertyName = "vd")]
            public string VIPDuration { get; }

            [JsonProperty(PropertyName = "vf")]
            public string VIPFunctions { get; set; }

            /// <summary>
            /// Overwritten by Send from PostClient.ChangeVip on every attempt; Type is likewise
            /// always set to "b" there.
            /// </summary>
            [JsonProperty(PropertyName = "v")]
            public bool IsVip { get; set; }
            [JsonProperty(PropertyName = "type")]
            public string Type { get; set; }
        }
        /// <summary>
        /// 应用信息
        /// </summary>
        public class AppInfoModel
        {
            [JsonProperty(PropertyName = "ad")]
            public string AppName { get; set; }

            [JsonProperty(PropertyName = "av")]
            public string AppVersionName { get; set; }

            [JsonProperty(PropertyName = "vc")]
            public string AppVersionCode { get; set; }

            [JsonProperty(PropertyName = "ns")]
            public string InstallSource { get; set; }

            [JsonProperty(PropertyName = "fa")]
            public string FirstActiveChannelName { get; set; }
            /// <summary>
            /// This "g" sits inside "a" and is separate from the top-level GeoInfo "g"; keys only
            /// need to be unique within their own object.
            /// </summary>
            [JsonProperty(PropertyName = "g")]
            public bool IsGenuine { get; set; }
            [JsonProperty(PropertyName = "sm")]
            public string SignMd5 { get; set; }
        }
        /// <summary>
        /// 设备信息
        /// </summary>
        public class DeviceInfoModel
        {
            [JsonProperty(PropertyName = "d")]
            public string DeviceID { get; internal set; }

            [JsonProperty(PropertyName = "o")]
            public string OAID { get; internal set; }

            [JsonProperty(PropertyName = "w")]
            public string WMDeviceID { get; internal set; }

            [JsonProperty(PropertyName = "c")]
            public string Category { get; internal set; }

            [JsonProperty(PropertyName = "os")]
            public string OS { get; internal set; }

            [JsonProperty(PropertyName = "ov")]
            public string OSVersion { get; internal set; }

            [JsonProperty(PropertyName = "lg")]
            public string Language { get; internal set; }

            [JsonProperty(PropertyName = "db")]
            public string DeviceBrand { get; internal set; }

            [JsonProperty(PropertyName = "dm")]
            public string DeviceModels { get; internal set; }
            /// <summary>
            /// 系统总内存
            /// </summary>
            [JsonProperty(PropertyName = "pm")]
            public string PhysicalMemory { get; internal set; }

            /// <summary>
            /// Height and width are separate ints, while ScreenResolution is a separate string
            /// under "s".
            /// </summary>
            [JsonProperty(PropertyName = "sh")]
            public int ScreenHeight { get; internal set; }

            [JsonProperty(PropertyName = "sw")]
            public int ScreenWidth { get; internal set; }

            [JsonProperty(PropertyName = "s")]
            public string ScreenResolution { get; internal set; }

            /// <summary>
            /// "lu" is LastUpdate here but Latitude in GeoInfoModel; each is nested in its own
            /// object.
            /// </summary>
            [JsonProperty(PropertyName = "fi")]
            public long FirstInstall { get; internal set; }

            [JsonProperty(PropertyName = "lu")]
            public long LastUpdate { get; internal set; }
            /// <summary>
            /// Unlike the other members, these three identifiers use full camel-case keys instead
            /// of short codes.
            /// </summary>
            [JsonProperty(PropertyName = "biosUuid")]
            public string BIOSUUID { get; internal set; }
            [JsonProperty(PropertyName = "cpuId")]
            public string CpuId { get; internal set; }
            [JsonProperty(PropertyName = "machineGuid")]
            public string MachineGUID { get; internal set; }
        }
        /// <summary>
        /// 获取对应的地理位置
        /// </summary>
        public class GeoInfoModel
        {
            /// <summary>
            /// 时区
            /// </summary>
            [JsonProperty(PropertyName = "z")]
            public string Zone { get; internal set; }

            /// <summary>
            /// 国家
            /// </summary>
            [JsonProperty(PropertyName = "c")]
            public string Country { get; internal set; }

            /// <summary>
            /// 省份
            /// </summary>
            [JsonProperty(PropertyName = "p")]
            public string Provice { get; internal set; }

            /// <summary>
            /// 城市
            /// </summary>
            [JsonProperty(PropertyName = "cy")]
            public string City { get; internal set; }

            /// <summary>
            /// "s" also names SessionID at the top level and ScreenResolution in DeviceInfoModel,
            /// which is allowed because each sits in a different object.
            /// </summary>
            [JsonProperty(PropertyName = "s")]
            public string Street { get; internal set; }

            /// <summary>
            /// Coordinates are strings, so they are sent as JSON strings rather than numbers.
            /// </summary>
            [JsonProperty(PropertyName = "lt")]
            public string Longitude { get; internal set; }

            [JsonProperty(PropertyName = "lu")]
            public string Latitude { get; internal set; }
        }
    }
}
