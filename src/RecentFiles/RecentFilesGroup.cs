namespace QuareFen.Presentation.RecentFiles;

/// <summary>The groups of the recent files list; favorites lead.</summary>
/// <remarks>
/// Favorites lead the list; the others follow by age, newest first.
/// </remarks>
public enum RecentFilesGroup
{
    Favorites,
    Today,
    ThisWeek,
    Older
}
