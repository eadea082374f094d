using System;
using System.Globalization;

/// <summary>
/// Reads the content server's timestamps and formats countdowns. Times with a zone (Z or an
/// offset) come back in local time, to compare with UnbiasedTime; text that does not parse gives
/// DateTime(0).
/// </summary>
public static class TimeFormatter
{
    /// <summary>
    /// A sys timestamp such as 2016-03-01T17:40:12.506Z.
    /// </summary>
    public static DateTime ConvertJavaTimestamp(string p_timestamp)
    {
        return Parse(p_timestamp, "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFK", "yyyy-MM-dd'T'HH:mm:ssK");
    }

    /// <summary>
    /// A date field such as 2016-03-01T17:40Z, 2016-03-01T17:40-08:00, 2016-03-01T17:40 or
    /// 2016-03-01.
    /// </summary>
    public static DateTime ConvertTimeStampyyyyMMddTHHmmZ(string p_timestamp)
    {
        return Parse(p_timestamp, "yyyy-MM-dd'T'HH:mmK", "yyyy-MM-dd'T'HH:mm:ssK", "yyyy-MM-dd");
    }

    /// <summary>
    /// Hours, minutes and seconds, two digits each, e.g. 26:05:09; hours run past 24 instead of
    /// days, and a negative span shows as 00:00:00.
    /// </summary>
    public static string GetFormattedTimeSpan(TimeSpan p_span)
    {
        if (p_span.Ticks < 0)
        {
            p_span = TimeSpan.Zero;
        }
        return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", (int)p_span.TotalHours, p_span.Minutes, p_span.Seconds);
    }

    private static DateTime Parse(string p_timestamp, params string[] p_formats)
    {
        DateTime result;
        if (!DateTime.TryParseExact(p_timestamp, p_formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
        {
            return new DateTime(0);
        }
        return result;
    }
}
