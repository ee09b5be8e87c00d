using OfficeSuite.MSConnect.Data;

namespace OfficeSuite.MSConnect.Contracts;

/// <summary>
/// The drive server's lists of the files each account opened lately and marked as favourites.
/// </summary>
public interface IMSConnectFiles
{
    /// <summary>Lists a page of the files of <paramref name="category"/> the caller opened, the latest first.</summary>
    /// <param name="account">The signed-in account.</param>
    /// <param name="token">The account's session token.</param>
    /// <param name="category">The kind of documents the caller's application opens.</param>
    /// <param name="options">Which page, and how large.</param>
    /// <param name="lastUpdate">The list's change stamp the caller holds; the page has no items when the list has not changed since; null or 0 always gives them.</param>
    /// <param name="cancellationToken">Ends the request.</param>
    Task<ChangedListPager<RecentFileResult>> ListRecentsOpt(string account, string token, string category, ListOptions options, long? lastUpdate, CancellationToken cancellationToken);

    /// <summary>Lists a page of the caller's favourite files whose names end with one of <paramref name="extensions"/>, the latest marked first.</summary>
    /// <param name="account">The signed-in account.</param>
    /// <param name="token">The account's session token.</param>
    /// <param name="options">Which page, and how large.</param>
    /// <param name="extensions">The name endings kept, such as ".docx"; empty keeps every file.</param>
    /// <param name="lastUpdate">As for <see cref="ListRecentsOpt"/>.</param>
    /// <param name="cancellationToken">Ends the request.</param>
    Task<ChangedListPager<FavoriteFileResult>> ListFavorites(string account, string token, ListOptions options, IReadOnlyList<string> extensions, long? lastUpdate, CancellationToken cancellationToken);

    /// <summary>Marks a file the caller can see as a favourite.</summary>
    Task MarkFavorite(string account, string token, FileId file, CancellationToken cancellationToken);

    /// <summary>Takes a file off the caller's favourites.</summary>
    Task UnmarkFavorite(string account, string token, FileId file, CancellationToken cancellationToken);

    /// <summary>Takes a file off the files of <paramref name="category"/> the caller opened.</summary>
    Task RemoveRecent(string account, string token, FileId file, string category, CancellationToken cancellationToken);
}
