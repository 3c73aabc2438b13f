/*
 * Extension helpers that turn strings and Unix time values into ints and UTC DateTimes, and turn
 * DateTimes back into numbers and strings.
 */
using System;
using System.Globalization;

namespace Assets.Scripts.User
{
    public static class DataConverters
    {
        public static int ToInt(this string s)
        {
            // A string that fails to parse, null included, yields 0; for example, "abc" gives 0.
            int value;
            int.TryParse(s, out value);
            return value;
        }

        public static DateTime ToDateTime(this string s)
        {
            DateTime result;
            // On failure the result is DateTime.MinValue; parsed values are adjusted to UTC.
            DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out result);
            return result;
        }

		public static System.DateTime FromUnixTimeMinutes(this int unixTime){
			return new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMinutes(unixTime);
		}

		/// <summary>
		/// The input is in milliseconds; for example, 90000 gives 1.5 minutes past the Unix epoch.
		/// </summary>
		public static System.DateTime FromUnixTime(this long unixTime){
			return new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(unixTime);
		}

		public static System.DateTime FromUnixTime(this string unixTime){
			return new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(Convert.ToInt64(unixTime));
		}

		public static double ToUnixTime(this DateTime date)
		{
			DateTime unixRef = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			// Rounded to whole milliseconds before being returned as a double.
			var convertedToMilliseconds = Convert.ToInt64((date-unixRef).TotalMilliseconds);
			return convertedToMilliseconds;
		}

        public static string ToPlayFabString(this DateTime s)
        {
            // Uses the round-trip "o" format, ISO 8601 with fractional seconds.
            return s.ToString("o");
        }
    }
}
