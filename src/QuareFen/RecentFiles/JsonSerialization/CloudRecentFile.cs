namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// A drive file the account opened lately.
/// </summary>
public sealed class CloudRecentFile
{
    /// <summary>When it was last opened, in milliseconds since 1970 (UTC).</summary>
    public long Date { get; set; }

    /// <summary>The name of the file's owner.</summary>
    public string OwnerName { get; set; } = string.Empty;

    /// <summary>The file.</summary>
    public CloudFile File { get; set; } = new();

    /// <summary>Whether the account also marked it as a favourite.</summary>
    public bool Favorite { get; set; }
}
