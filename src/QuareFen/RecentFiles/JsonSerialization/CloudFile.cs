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

    /// <summary>What the account it is listed for may do with it: "write" or "read".</summary>
    public string? Access { get; set; }

    /// <summary>Whether the file's public link lets people in.</summary>
    public bool PubliclyShared { get; set; }

    /// <summary>The account that owns the file.</summary>
    public string Account { get; set; } = string.Empty;

    /// <summary>The file's key in its owner's drive.</summary>
    public string Key { get; set; } = string.Empty;

    /// <summary>Whether the file is shared with other accounts; null when it is not known.</summary>
    public ShareInfo? ShareInfo { get; set; }
}
