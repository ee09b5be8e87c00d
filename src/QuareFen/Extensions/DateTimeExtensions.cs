using System.Globalization;

namespace QuareFen.Extensions;

/// <summary>
/// Compares dates by the calendar.
/// </summary>
public static class DateTimeExtensions
{
    /// <summary>Whether both fall on the same calendar day.</summary>
    public static bool IsSameDay(this DateTime date, DateTime other) => date.Date == other.Date;

    /// <summary>Whether both fall in the same week, which starts on the current culture's first day of the week.</summary>
    public static bool IsSameWeek(this DateTime date, DateTime other) => StartOfWeek(date) == StartOfWeek(other);

    private static DateTime StartOfWeek(DateTime date)
    {
        var first = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        return date.Date.AddDays(-(((int)date.DayOfWeek - (int)first + 7) % 7));
    }
}
