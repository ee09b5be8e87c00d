/*
 * Places a recent file in Favorites, Today, ThisWeek or Older.
 */
using QuareFen.Extensions;

namespace QuareFen.Presentation.RecentFiles;

/// <summary>
/// The rules that decide in which group a recent file belongs.
/// </summary>
public static class RecentFilesGrouping
{
    public static RecentFilesGroup GroupOf(RecentFileViewModel item, DateTime now)
    {
        // For cloud items only IsRecent decides, so a cloud item that is not recent goes to
        // Favorites without IsFavourite being checked.
        if (item is RecentCloudFileViewModel cloudFileViewModel)
        {
            return cloudFileViewModel.IsRecent
                ? GroupByDate(item.Date, now)
                : RecentFilesGroup.Favorites;
        }

        return item.IsFavourite
            ? RecentFilesGroup.Favorites
            : GroupByDate(item.Date, now);
    }

    private static RecentFilesGroup GroupByDate(DateTime date, DateTime now)
    {
        // The same-day check comes first, so an item from today is grouped as Today and not as
        // ThisWeek.
        if (now.IsSameDay(date))
            return RecentFilesGroup.Today;

        if (now.IsSameWeek(date))
            return RecentFilesGroup.ThisWeek;

        return RecentFilesGroup.Older;
    }
}
