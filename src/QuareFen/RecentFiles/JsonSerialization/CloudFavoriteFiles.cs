namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// The first page of the drive's favourite files, as last synced.
/// </summary>
public sealed class CloudFavoriteFiles
{
    /// <summary>The files, the latest marked first.</summary>
    public List<CloudFavoriteFile> Files { get; set; } = [];

    /// <summary>Where the drive's next page starts; null when none follows.</summary>
    public string? Cursor { get; set; }

    /// <summary>The drive's change stamp of the list these files were synced at; null before the first sync.</summary>
    public long? Changed { get; set; }
}
