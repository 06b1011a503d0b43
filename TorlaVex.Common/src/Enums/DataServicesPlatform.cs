/*
 * The channel a build is published on. Two spellings name the vendor channel and the Microsoft
 * Store; each pair shares one value.
 */
namespace TorlaVex.Common.Enums
{
    public enum DataServicesPlatform
    {
        microsoft = 0,
        MicrosoftStore = microsoft,
        evritra = 1,
        Evritra = evritra,
        qihu = 2,
        putao = 3,
        putaoBlue = 4,
        LightningPlay = 5,
    }

    public static class DataServicesPlatformExtensions
    {
        /// <summary>
        /// The channel name appended to an order description, e.g. "360" for the 360 channels.
        /// </summary>
        public static string GetPaymentSuffix(this DataServicesPlatform platform)
        {
            switch (platform)
            {
                case DataServicesPlatform.evritra:
                    return "ly";
                case DataServicesPlatform.qihu:
                case DataServicesPlatform.LightningPlay:
                    return "360";
                case DataServicesPlatform.putao:
                case DataServicesPlatform.putaoBlue:
                    return "putao";
                default:
                    return "ms";
            }
        }
    }
}
