namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// A drive file opened on this device through its shared link.
/// </summary>
public sealed class LocalSharedFile
{
    /// <summary>The file's name.</summary>
    public string FileName { get; set; } = string.Empty;

    /// <summary>The account that shares the file.</summary>
    public string Account { get; set; } = string.Empty;

    /// <summary>The file's key in that account's drive.</summary>
    public string FileKey { get; set; } = string.Empty;

    /// <summary>The name of the file's owner.</summary>
    public string OwnerName { get; set; } = string.Empty;

    /// <summary>What the link lets the user do; null when it was not known.</summary>
    public string? Access { get; set; }

    /// <summary>Whether the user pinned it.</summary>
    public bool IsFavorite { get; set; }

    /// <summary>When it was last opened, in UTC.</summary>
    public DateTime AccessDateUtc { get; set; }
}
