/*
 * Converts between Unix timestamps and local DateTime values and measures the absolute gap between
 * two times in a chosen unit. It treats a 10-digit timestamp as seconds and a 13-digit one as
 * milliseconds. The timestamp overloads of dtTimeSpan pass each value through dtUnix2DateTime and
 * then reuse the DateTime overload, so the same length rules apply to them. GenerateOrderNo builds
 * a string from the current local time and a random suffix.
 */
using Org.BouncyCastle.Asn1.Ocsp;
using System;

namespace TorlaVex.ServerCommunicate.Utility
{
    public class TimeHelper
    {

        /// <summary>
        /// 将多种类型的时间戳转换为本地时间
        /// </summary>
        /// <param name="dtUnix"></param>
        /// <returns></returns>
        public static DateTime dtUnix2DateTime(long dtUnix)
        {

            // Stays DateTime.MinValue when the digit count is neither 10 nor 13, for example 0, a
            // negative number or a 9-digit value like 123456789.
            DateTime dt = DateTime.MinValue;

            //判断长度是否是 10位
            string strUnix = dtUnix.ToString();
            if (strUnix.Length == 10)
            {
                // DateTimeOffset.DateTime has an unspecified kind, which ToLocalTime treats as
                // UTC, so this shifts the UTC instant to local time.
                dt = DateTimeOffset.FromUnixTimeSeconds(dtUnix).DateTime.ToLocalTime();
            }
            else if (strUnix.Length == 13)
            {
                dt = DateTimeOffset.FromUnixTimeMilliseconds(dtUnix).DateTime.ToLocalTime();
            }
            else
            {

            }
            return dt;
        }

        /// <summary>
        /// 将本地时间转换为时间戳 unix
        /// </summary>
        /// <param name="time"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static long DtDateTime2Unix(DateTime time, int len = 10)
        {

            long longResult = 0;
            // A Local or Unspecified time gets the machine's local offset and a Utc time gets
            // zero, so the instant depends on the value's Kind.
            DateTimeOffset dtOffset = new DateTimeOffset(time);
            if (len == 10)
            {
                longResult = dtOffset.ToUnixTimeSeconds();
            }
            else
            {
                // Any len other than 10, not only 13, gives milliseconds.
                longResult = dtOffset.ToUnixTimeMilliseconds();
            }
            return longResult;
        }

        /// <summary>
        /// 生成时间戳
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        public static long DtDateTime2Unix(int len = 10)
        {
            long longResult = 0;

            if (len == 10)
            {
                longResult = DateTimeOffset.Now.ToUnixTimeSeconds();
            }
            else
            {
                longResult = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            }
            return longResult;
        }

        /// <summary>
        /// 获取指定时间戳的时间差
        /// </summary>
        /// <param name="firUnix"></param>
        /// <param name="secUnix"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static long dtTimeSpan(long firUnix, long secUnix, string type = "M")
        {
            DateTime dt1 = dtUnix2DateTime(firUnix);
            DateTime dt2 = dtUnix2DateTime(secUnix);
            return dtTimeSpan(dt1, dt2, type);
        }


        /// <summary>
        /// 获取指定时间戳和指定时间的时间差
        /// </summary>
        /// <param name="dtUnix"></param>
        /// <param name="secTime"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static long dtTimeSpan(long dtUnix, DateTime secTime, string type = "M")
        {
            DateTime dt1 = dtUnix2DateTime(dtUnix);
            return dtTimeSpan(dt1, secTime, type);
        }

        /// <summary>
        /// 两个时间的时间差
        /// </summary>
        /// <param name="firTime"></param>
        /// <param name="secTime"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static long dtTimeSpan(DateTime firTime, DateTime secTime, string type = "M")
        {


            TimeSpan dt1 = new TimeSpan(firTime.Ticks);
            TimeSpan dt2 = new TimeSpan(secTime.Ticks);
            TimeSpan dtTs;

            // Duration makes the gap absolute, so swapping the two arguments returns the same
            // result.
            dtTs = dt1.Subtract(dt2).Duration();

            double dtInt = 0;
            // The unit letter is case-insensitive, and an unknown letter falls back to minutes,
            // the same as the default "M".
            switch (type.ToUpper())
            {
                case "D": dtInt = dtTs.TotalDays; break;
                case "M": dtInt = dtTs.TotalMinutes; break;
                case "H": dtInt = dtTs.TotalHours; break;
                case "S": dtInt = dtTs.TotalSeconds; break;
                default: dtInt = dtTs.TotalMinutes; break;
            }

            // Convert.ToInt64 rounds to the nearest whole unit, and halves go to the even number:
            // 90 seconds in "M" is 1.5 and becomes 2, and 150 seconds is 2.5 and also becomes 2.
            return Convert.ToInt64(dtInt);
        }

        /// <summary>
        /// One generator for every call, so two orders made in quick succession do not share a
        /// seed and a suffix.
        /// </summary>
        private static readonly Random ran = new Random();

        public static string GenerateOrderNo()
        {
            // The local time to the millisecond and a four-digit suffix from 1000 to 9998, so the
            // string is 21 characters long.
            lock (ran)
            {
                return string.Format("{0}{1}", DateTime.Now.ToString("yyyyMMddHHmmssfff"), ran.Next(1000, 9999));
            }
        }

    }
}
