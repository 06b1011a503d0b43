/*
 * Small shared helpers: a deep copy through binary serialization (the type must be [Serializable])
 * and the first number found in a text such as "¥68.5".
 */
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

namespace CommonLibrary.Tools
{
    public static class Utils
    {
        /// <summary>
        /// 深拷贝
        /// </summary>
        public static T DeepClone<T>(T obj)
        {
            if (obj == null)
            {
                return default(T);
            }
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// 取字符串中的第一个数字，没有时为0
        /// </summary>
        public static double GetDoubleFromString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            var match = Regex.Match(text, @"-?\d+(\.\d+)?");
            if (match.Success && double.TryParse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                return value;
            }
            return 0;
        }
    }
}
