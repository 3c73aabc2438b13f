/*
 * Stores a DateTime as text in the "u" sortable format so Unity can serialize it, and converts the
 * text back when the value is read. Implicit operators let it stand in for DateTime in either
 * direction, and Parse and TryParse build one from text.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace ZenleRix
{
    [Serializable]
    public struct UnityDateTime
    {
        [SerializeField] private string days;

        public UnityDateTime(DateTime dateTime)
        {
            // The "u" format does no time zone conversion, so a local time is written with the Z
            // suffix as if it were UTC.
            days = dateTime.ToString("u", CultureInfo.InvariantCulture);
        }

        public DateTime DateTime
        {
            get
            {
                // An unset value, including a default struct, reads as the current local time.
                if (string.IsNullOrEmpty(days))
                    return DateTime.Now;

                // The text is tried first as exact "u" text adjusted to UTC, then with a
                // current-culture parse. Text that neither accepts reads as the current local
                // time.
                DateTime r;
                // Try to parse Unity legacy "u" format
                if (DateTime.TryParseExact(days, "u", CultureInfo.InvariantCulture,
                                           DateTimeStyles.AdjustToUniversal, out r))
                    return r;

                // If it fails, attempt a more "free" format
                return DateTime.TryParse(days, out r) ? r : DateTime.Now;
            }

            set { days = value.ToString("u", CultureInfo.InvariantCulture); }
        }

        public static implicit operator DateTime(UnityDateTime unityDateTime)
        {
            return unityDateTime.DateTime;
        }

        public static implicit operator UnityDateTime(DateTime dateTime)
        {
            return new UnityDateTime(dateTime);
        }

        public static bool TryParse(string str, out UnityDateTime unityDateTime)
        {
            DateTime dateTime;

            // Try to parse Unity legacy "u" format
            if (DateTime.TryParseExact(str, "u", CultureInfo.InvariantCulture,
                                       DateTimeStyles.AdjustToUniversal,
                                       out dateTime))
            {
                unityDateTime = dateTime;
                return true;
            }

            // If it fails, attempt a more "free" format
            if (DateTime.TryParse(str, out dateTime))
            {
                unityDateTime = dateTime;
                return true;
            }

            // A failed parse leaves days null, so this value reads as now.
            unityDateTime = new UnityDateTime();
            return false;
        }

        public static UnityDateTime Parse(string str)
        {
            UnityDateTime r;
            if (TryParse(str, out r))
                return r;

            UnityEngine.Debug.LogError("Can't parse DateTime " + str);
            // Text that cannot be parsed logs an error and yields the current UTC time instead of
            // throwing.
            return (UnityDateTime)DateTime.UtcNow; // last chance
        }

        public override string ToString()
        {
            return DateTime.ToString();
        }
    }
}
