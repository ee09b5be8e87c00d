namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// What the recent files store keeps for one account: the documents opened on this device and
/// the first pages of the drive's favourite and recent lists.
/// </summary>
public sealed class RecentFilesData
{
    /// <summary>The local documents and shared links opened on this device.</summary>
    public LocalRecentFiles LocalRecentFiles { get; set; } = new();

    /// <summary>The drive's favourite files as last synced.</summary>
    public CloudFavoriteFiles CloudFavoriteFiles { get; set; } = new();

    /// <summary>The drive's recent files as last synced.</summary>
    public CloudRecentFiles CloudRecentFiles { get; set; } = new();
}
