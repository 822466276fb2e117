/*
 * Time helpers: Unix epoch conversions, date text built from localised format strings, and second
 * counts rendered as clock or compact duration strings.
 */
using System;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Helper
{
    public static class DateUtils
    {
        /// <summary>
        /// Milliseconds since the Unix epoch in UTC; callers divide by 1000 to get seconds.
        /// </summary>
        public static long GetTime()
        {
            DateTime time = DateTime.UtcNow;
            var jan1st1970 = new DateTime(1970, 1, 1);
            return (long)(time - jan1st1970).TotalMilliseconds;
        }

        /// <summary>
        /// Compares the date part with today's UTC date; date itself is not converted to UTC first.
        /// </summary>
        public static bool DateEqualsToday(this DateTime date)
        {
            var compareToDate = date.Date;
            return compareToDate.Equals(DateTime.UtcNow.Date);
        }

        public static string DateString(DateTime date)
        {
            return formatDate(date, Loca.Get("date_format_string_full_date_unity"));
        }

        public static string DateOnlyString(DateTime date)
        {
            return formatDate(date, Loca.Get("date_format_string_day_only"));
        }

        public static string MessageDateString(DateTime date)
        {
            return formatDate(date, Loca.Get("date_format_string_message_date_unity"));
        }

        private static string formatDate(DateTime date, string format)
        {
            return date.ToString(format);
        }

        /// <summary>
        /// Fractional seconds round up before splitting: 3661.2 becomes 3662 and gives "01:01:02".
        /// </summary>
        public static string timeString(float seconds)
        {
            if (seconds == 0f) return "00:00:00";

            if (seconds - Math.Floor(seconds) > 0)
            {
                seconds = (float)Math.Floor(seconds) + 1;
            }

            var sec = seconds % 60;
            var mins = (seconds - sec) / 60;
            var mins60 = mins % 60;
            var hours = (mins - mins60) / 60;

            return twoDigits(hours) +":"+ twoDigits(mins60) +":"+ twoDigits(sec);
        }

        /// <summary>
        /// Pads only values below 10; 100 hours prints three digits.
        /// </summary>
        private static string twoDigits(float number)
        {
            if (number < 10)
                return "0" + number;
            return number.ToString();
        }

        /// <summary>
        /// Rounds up, then picks the coarsest fitting format: 45 gives "45s", 125 gives "2m 05s",
        /// 3700 gives "1h 01m" (or "1h 01m 40s" with forceSec), and 90000 gives "1d 1h". Zero
        /// returns "0 s".
        /// </summary>
        public static string timeSpanString(float seconds, bool forceSec = false)
        {
            if (seconds == 0) return "0 s";

            seconds = (float)Math.Ceiling(Convert.ToDouble(seconds));

            var sec = seconds % 60;
            var mins = (seconds - sec) / 60;
            var mins60 = mins % 60;
            var hours = (mins - mins60) / 60;

            if (hours <= 0)
            {
                if (mins <= 0)
                {
                    return $"{(int)sec}s";
                }
                return $"{(int)mins60}m {twoDigits((int)sec)}s";
            }
                
            if (hours < 24)
            {
                if (forceSec)
                {
                    return $"{(int)hours}h {twoDigits((int)mins60)}m {twoDigits((int)sec)}s";
                }
                if (mins60 <= 0)
                {
                    return $"{(int)hours}h";
                }
                return $"{(int)hours}h {twoDigits((int)mins60)}m";
            }

            var days24 = hours % 24;
            var days = (hours - days24) / 24;

            if (forceSec)
            {
                return $"{(int)days}d {(int)days24}h {(int)mins60}m {(int)sec}s";
            }

            // Without forceSec the minutes are dropped, and more than 30 of them push the hour up,
            // so 1 day 1 h 45 min shows "1d 2h".
            if (mins60 > 30)
            {
                days24++;
            }

            return $"{(int)days}d {(int)days24}h";
        }

        public static string timeSpanString(this long seconds, bool forceSec = false)
        {
            return timeSpanString((float)seconds, forceSec);
        }

        public static string timeSpanString(this int seconds, bool forceSec = false)
        {
            return timeSpanString((float)seconds, forceSec);
        }

        public static DateTime FromUnixTime(this long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// ToUniversalTime treats an Unspecified kind as local time; the seconds are rounded to a
        /// whole number.
        /// </summary>
        public static long ToUnixTime(this DateTime date)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return Convert.ToInt64((date.ToUniversalTime() - epoch).TotalSeconds);
        }

        /// <summary>
        /// Negative once date has passed; the fraction is truncated toward zero.
        /// </summary>
        public static long GetRemainingSeconds(this DateTime date)
        {
            return (long)(date - DateTime.UtcNow).TotalSeconds;
        }
    }
}
