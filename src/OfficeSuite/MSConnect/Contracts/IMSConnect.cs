using OfficeSuite.MSConnect.Data;

namespace OfficeSuite.MSConnect.Contracts;

/// <summary>
/// The drive's server, called for a signed-in account with its token.
/// </summary>
public interface IMSConnect
{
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
}
