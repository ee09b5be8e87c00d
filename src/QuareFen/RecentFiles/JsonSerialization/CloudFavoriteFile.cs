namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// A drive file the account marked as a favourite.
/// </summary>
public sealed class CloudFavoriteFile
{
    /// <summary>When it was marked, in milliseconds since 1970 (UTC).</summary>
    public long Created { get; set; }

    /// <summary>The name of the file's owner.</summary>
    public string OwnerName { get; set; } = string.Empty;

    /// <summary>The file.</summary>
    public CloudFile File { get; set; } = new();
}
