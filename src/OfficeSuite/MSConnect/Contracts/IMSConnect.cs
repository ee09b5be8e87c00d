using OfficeSuite.MSConnect.Data;

namespace OfficeSuite.MSConnect.Contracts;

/// <summary>
/// The drive's server, called for a signed-in account with its token.
/// </summary>
public interface IMSConnect
{
    /// <summary>The lists of the files the caller opened lately and marked as favourites.</summary>
    IMSConnectFiles Files { get; }

    /// <summary>Reads an item and its share state.</summary>
    /// <param name="account">The signed-in account.</param>
    /// <param name="token">The account's session token.</param>
    /// <param name="fileAccount">The account that owns the item.</param>
    /// <param name="key">The item's key in its owner's drive.</param>
    Task<FileDetailsResult> FileDetails(string account, string token, string fileAccount, string key);

    /// <summary>Sets whom the item's public link lets in, and gives the link; null when <paramref name="access"/> is <see cref="ShareAccess.None"/>.</summary>
    Task<string?> SharePubliclyWithAccess(string account, string token, FileId file, ShareAccess access);

    /// <summary>Makes a one-time code that signs the account in on the drive's website.</summary>
    Task<string> CreateExchangeCode(string account, string token, CancellationToken cancellationToken);

    /// <summary>Lists a page of a folder's items, hidden ones included.</summary>
    /// <param name="account">The signed-in account.</param>
    /// <param name="token">The account's session token.</param>
    /// <param name="fileAccount">The account that owns the folder.</param>
    /// <param name="key">The folder's key; empty for the owner's root.</param>
    /// <param name="pageSize">At most how many items the page holds.</param>
    /// <param name="cursor">Where the page starts; null for the first.</param>
    /// <param name="cancellationToken">Ends the request.</param>
    Task<IPager<FileResult>> FilesList(string account, string token, string fileAccount, string key, int pageSize, string? cursor, CancellationToken cancellationToken);

    /// <summary>Lists a page of the items other accounts shared with the caller.</summary>
    Task<IPager<SharedFileResult>> FilesListSharedWithMe(string account, string token, ListSharedFilesRequest request, CancellationToken cancellationToken);

    /// <summary>Lists a page of the shared items and everything inside the shared folders, as one flat list.</summary>
    Task<IPager<SharedFileResult>> FilesListSharedWithMeRecursive(string account, string token, ListSharedFilesRequest request, CancellationToken cancellationToken);

    /// <summary>Deletes an item of the caller's drive, with all it holds.</summary>
    Task Delete(string account, string token, string key, CancellationToken cancellationToken);

    /// <summary>Renames an item of the caller's drive; a folder's name ends with "/".</summary>
    Task Rename(string account, string token, string key, string name, CancellationToken cancellationToken);
}
