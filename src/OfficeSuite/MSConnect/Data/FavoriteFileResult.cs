namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// A file the caller marked as a favourite.
/// </summary>
public sealed class FavoriteFileResult
{
    /// <summary>When the file was marked, in milliseconds since 1970 (UTC).</summary>
    public long Created { get; init; }

    /// <summary>The file.</summary>
    public ListedFileResult FileResult { get; init; } = new();

    /// <summary>The account the file belongs to.</summary>
    public FileOwner? Owner { get; init; }
}
