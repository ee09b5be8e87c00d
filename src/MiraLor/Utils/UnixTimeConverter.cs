namespace MiraLor.Utils;

/// <summary>
/// Converts between the drive's times, milliseconds since 1970-01-01 UTC, and dates.
/// </summary>
public static class UnixTimeConverter
{
    /// <summary>The local date and time of a drive time.</summary>
    public static DateTime FromUnixTimestamp(long milliseconds) =>
        DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;

    /// <summary>The drive time of now.</summary>
    public static long UtcNow() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
}
