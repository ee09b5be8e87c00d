namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// A drive file as the recent files store keeps it.
/// </summary>
public sealed class CloudFile
{
    /// <summary>The folder the file is in; null when it is not known.</summary>
    public CloudRecentId? Parent { get; set; }

    /// <summary>The file's name.</summary>
    public string Name { get; set; } = string.Empty;
}
