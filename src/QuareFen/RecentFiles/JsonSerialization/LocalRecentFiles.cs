namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// The documents opened on this device.
/// </summary>
public sealed class LocalRecentFiles
{
    /// <summary>The local files.</summary>
    public List<LocalRecentFile> Files { get; set; } = [];

    /// <summary>The drive files opened through their shared links.</summary>
    public List<LocalSharedFile> SharedFiles { get; set; } = [];
}
