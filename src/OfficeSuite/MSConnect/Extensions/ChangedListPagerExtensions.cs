using OfficeSuite.MSConnect.Data;

namespace OfficeSuite.MSConnect.Extensions;

/// <summary>
/// Reads a page of a changed list.
/// </summary>
public static class ChangedListPagerExtensions
{
    /// <summary>Whether no page follows this one: its cursor is null or empty.</summary>
    public static bool IsLastPageReached<T>(this ChangedListPager<T> pager)
    {
        ArgumentNullException.ThrowIfNull(pager);
        return string.IsNullOrEmpty(pager.Cursor);
    }
}
