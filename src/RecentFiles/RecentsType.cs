namespace QuareFen.Presentation.RecentFiles;

/// <summary>The panel's three lists.</summary>
public enum RecentsType
{
    /// <summary>
    /// The two short lists each hold up to ten entries; All has no such cap.
    /// </summary>
    Top10Recent,
    Top10Favorite,
    All
}
