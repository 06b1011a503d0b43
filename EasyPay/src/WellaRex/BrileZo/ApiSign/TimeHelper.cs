/*
 * Converts between Unix timestamps and local DateTime values, measures the gap between two times
 * in a chosen unit, and builds order numbers from the clock. The Unix-based dtTimeSpan overloads
 * turn their timestamps into DateTime through dtUnix2DateTime and then hand off to the DateTime
 * overload. The only shared state is the random generator behind order numbers.
 */
using System;

namespace WellaRex.BrileZo.ApiSign
{
    public class TimeHelper
    {
        public static DateTime dtUnix2DateTime(long dtUnix)
        {
            DateTime time = DateTime.MinValue;
            string strLen = dtUnix.ToString();
            // The unit is chosen by digit count, so 1700000000 has 10 digits and is read as
            // seconds, while a 13-digit value is read as milliseconds. Any other length, including
            // a negative value whose minus sign counts, returns DateTime.MinValue.
            if (strLen.Length == 10)
            {
                time = DateTimeOffset.FromUnixTimeSeconds(dtUnix).DateTime.ToLocalTime();
            }
            else if (strLen.Length == 13)
            {
                time = DateTimeOffset.FromUnixTimeMilliseconds(dtUnix).DateTime.ToLocalTime(); ;
            }
            return time;
        }

        public static long DtDateTime2Unix(DateTime time, int len = 10)
        {
            long dateNum = 0;
            // This constructor treats a DateTime of Unspecified kind as local time.
            DateTimeOffset timeOffset = new DateTimeOffset(time);
            // Only 10 selects seconds, and every other len gives milliseconds.
            if (len == 10)
            {
                dateNum = (int)timeOffset.ToUnixTimeSeconds();
            }
            else
            {
                dateNum = timeOffset.ToUnixTimeMilliseconds();
            }

            return dateNum;
        }

        public static long DtDateTime2Unix(int len = 10)
        {
            long dateNum = 0;
            if (len == 10)
            {
                dateNum = (int)DateTimeOffset.Now.ToUnixTimeSeconds();
            }
            else
            {
                dateNum = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            }

            return dateNum;
        }

        public static long dtTimeSpan(long firUnix, long secUnix, string f = "M")
        {
            DateTime firTime = dtUnix2DateTime(firUnix);
            DateTime secTime = dtUnix2DateTime(secUnix);

            return dtTimeSpan(firTime, secTime, f);
        }

        public static long dtTimeSpan(long dtUnix, DateTime secTime, string f = "M")
        {
            return dtTimeSpan(dtUnix2DateTime(dtUnix), secTime, f);
        }

        public static long dtTimeSpan(DateTime firTime, DateTime secTime, string f = "M")
        {
            TimeSpan firstTimeSpan = new TimeSpan(firTime.Ticks);
            TimeSpan secTimeSpan = new TimeSpan(secTime.Ticks);
            // Duration makes the gap absolute, so swapping the two times gives the same result.
            TimeSpan resultSpan = firstTimeSpan.Subtract(secTimeSpan).Duration();

            double resNum = 0;
            // The unit letter ignores case, and an unknown letter falls back to minutes.
            switch (f.ToUpper())
            {
                case "D":
                    resNum = resultSpan.TotalDays;
                    break;
                case "M":
                    resNum = resultSpan.TotalMinutes;
                    break;
                case "H":
                    resNum = resultSpan.TotalHours;
                    break;
                case "S":
                    resNum = resultSpan.TotalSeconds;
                    break;
                default:
                    resNum = resultSpan.TotalMinutes;
                    break;
            }

            // Convert.ToInt64 rounds to the nearest whole, with halves going to even. So 90
            // seconds in "M" is 1.5 and becomes 2, while 150 seconds is 2.5 and also becomes 2.
            return Convert.ToInt64(resNum);
        }

        /// <summary>
        /// One generator for every call, so two orders made in quick succession do not share a
        /// seed and a suffix.
        /// </summary>
        private static readonly Random rnd = new Random();

        public static string GenerateOrderNo()
        {
            // The local time to the millisecond and a four-digit suffix from 1000 to 9998.
            lock (rnd)
            {
                return string.Format("{0}{1}", DateTime.Now.ToString("yyyyMMddHHmmssfff"), rnd.Next(1000, 9999));
            }
        }
    }
}
