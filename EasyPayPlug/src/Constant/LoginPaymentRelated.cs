/*
 * Picks the platform-specific values that AccountHelper.Init passes to the payment library. One
 * platform has its own key and all the others share a second one. Each known platform gets a short
 * channel code. The class also holds app IDs and a secret as constants.
 */
using CommonLibrary.Enums;
using System;

namespace EasyPayPlug.Constant
{
    public class LoginPaymentRelated
    {
        private const String EvritraIntermodal_KEY = "YOUR_EVRITRA_INTERMODAL_KEY";
        private const String Put_KEY = "YOUR_PUT_KEY";

        public const string ALIAPPID = "YOUR_ALIPAY_APPID";
        public const string WECHATAPPID = "YOUR_WECHAT_APPID";
        public const string WECHATSECRET = "YOUR_WECHAT_SECRET";

        public static string GetKEY(DataServicesPlatform platform)
        {
            if(platform == DataServicesPlatform.EvritraIntermodal)
            {
                return EvritraIntermodal_KEY;
            }

            return Put_KEY;
        }

        /// <summary>
        /// Maps a platform to its channel code. The case default(DataServicesPlatform) matches the
        /// enum value zero. C# rejects duplicate case labels, so none of the named members above
        /// can equal zero. Any other value that is not listed returns an empty string, and Init
        /// passes that on as the channel.
        /// </summary>
        public static string ChangedChannelName(DataServicesPlatform platform)
        {
            switch (platform)
            {
                case DataServicesPlatform.OB:
                    return "WO";
                case DataServicesPlatform.VersionCompatible:
                    return "WQ";
                case DataServicesPlatform.VerderSoft:
                    return "WT";
                case DataServicesPlatform.XMZuiRan:
                    return "WL";
                case DataServicesPlatform.DomobPage:
                    return "WK";
                case DataServicesPlatform.ALDO:
                    return "WN";
                case DataServicesPlatform.BDMonitorAPK:
                    return "WH";
                case DataServicesPlatform.BDMonitorPC:
                    return "WLC";
                case DataServicesPlatform.EvritraIntermodal:
                    return "WLL";
                case DataServicesPlatform.BaiduSEM:// 百度搜索渠道
                    return "BSEM";
                case DataServicesPlatform.SEMHaoKan: // 其他搜索渠道
                    return "360SEM";
                case DataServicesPlatform.TengjingPage:
                    return "TJ";
                case DataServicesPlatform.OneBoy2020PC:
                    return "OB";
                case DataServicesPlatform.AldoPC:
                    return "ALD";
                case DataServicesPlatform.NwePCtencentPartner:
                    return "BZ";
                case default(DataServicesPlatform):
                    return "WMS";
                default:
                    return "";
            }
        }
    }
}
