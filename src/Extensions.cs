using System;

public static class Extensions
{
    /// <summary>
    /// Reads a Unix time in seconds as local time; false when the text is not a number.
    /// </summary>
    public static bool TryParseUnix(this EpgDataClass epg, string unixSeconds, out DateTime localTime)
    {
        localTime = default;
        if (!long.TryParse(unixSeconds, out long seconds))
        {
            return false;
        }
        localTime = DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        return true;
    }
}
