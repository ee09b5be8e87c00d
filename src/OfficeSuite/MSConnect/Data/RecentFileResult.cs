namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// A file the caller opened lately.
/// </summary>
public sealed class RecentFileResult
{
    /// <summary>When the caller last opened the file, in milliseconds since 1970 (UTC).</summary>
    public long Date { get; init; }

    /// <summary>The file.</summary>
    public ListedFileResult Result { get; init; } = new();

    /// <summary>The account the file belongs to.</summary>
    public FileOwner? Owner { get; init; }

    /// <summary>Whether the caller also marked the file as a favourite.</summary>
    public bool Favorite { get; init; }
}
