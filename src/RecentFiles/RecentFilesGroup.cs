namespace QuareFen.Presentation.RecentFiles;

/// <summary>The groups of the recent files list; favorites lead.</summary>
public enum RecentFilesGroup
{
    /// <summary>
    /// Favorites lead the list; the others follow by age, newest first.
    /// </summary>
    Favorites,
    Today,
    ThisWeek,
    Older
}
