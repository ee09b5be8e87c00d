namespace QuareFen.RecentFiles.JsonSerialization;

/// <summary>
/// How a kept drive file is shared with other accounts.
/// </summary>
public sealed class ShareInfo
{
    /// <summary>Whether the file is shared with other accounts.</summary>
    public bool IsShared { get; set; }
}
