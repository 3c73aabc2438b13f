/*
 * Formats a TimeSpan as at most two nonzero units. For example, 1 day 0 hours 5 minutes gives "1d
 * 5m", and a zero span gives an empty string.
 */
using System;

public static class TimeSpanExtensions
{
    public static string ToShortString(this TimeSpan value)
    {
        int placesShown = 0;
        string ret = string.Empty;

        if (value.Days > 0) { ret += value.Days + "d "; placesShown += 1; }
        if (value.Hours > 0) { ret += value.Hours + "h "; placesShown += 1; }
        if (value.Minutes > 0 && placesShown < 2) { ret += value.Minutes + "m "; placesShown += 1; }
        if (value.Seconds > 0 && placesShown < 2) { ret += value.Seconds + "s "; placesShown += 1; }

        return ret.TrimEnd(); // Remove last space
    }
}
