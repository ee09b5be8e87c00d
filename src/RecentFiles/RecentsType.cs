namespace QuareFen.Presentation.RecentFiles;

/// <summary>The panel's three lists.</summary>
/// <remarks>
/// The two short lists each hold up to ten entries; All has no such cap.
/// </remarks>
public enum RecentsType
{
    Top10Recent,
    Top10Favorite,
    All
}
