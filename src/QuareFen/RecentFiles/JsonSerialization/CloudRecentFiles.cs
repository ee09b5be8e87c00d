namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// The first page of the drive's recent files, as last synced.
/// </summary>
public sealed class CloudRecentFiles
{
    /// <summary>The files, the latest opened first.</summary>
    public List<CloudRecentFile> Files { get; set; } = [];

    /// <summary>Where the drive's next page starts; null when none follows.</summary>
    public string? Cursor { get; set; }

    /// <summary>The drive's change stamp of the list these files were synced at; null before the first sync.</summary>
    public long? Changed { get; set; }
}
