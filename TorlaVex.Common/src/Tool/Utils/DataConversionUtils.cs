/*
 * Parses text into a double and returns zero when the input is null or cannot be parsed, instead
 * of throwing.
 */
namespace TorlaVex.Tool.Utils
{
    public static class DataConversionUtils
    {
        /// <summary>
        /// 字符串转double，null或无法转换时返回0
        /// </summary>
        public static double GetDoubleFromString(string value)
        {
            return double.TryParse(value, out double result) ? result : 0;
        }
    }
}
