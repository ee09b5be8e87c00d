namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// A local file opened on this device.
/// </summary>
public sealed class LocalRecentFile
{
    /// <summary>The file's full path.</summary>
    public string FilePath { get; set; } = string.Empty;

    /// <summary>Whether the user pinned it.</summary>
    public bool IsFavorite { get; set; }

    /// <summary>When it was last opened, in UTC.</summary>
    public DateTime AccessDateUtc { get; set; }
}
