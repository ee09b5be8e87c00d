namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// A drive folder in a kept file's chain of folders; the topmost one stands for the drive's root.
/// </summary>
public sealed class CloudRecentId
{
    /// <summary>The folder this one is in; null for the root.</summary>
    public CloudRecentId? Parent { get; set; }

    /// <summary>The folder's name; a folder's name may end with "/".</summary>
    public string Name { get; set; } = string.Empty;
}
