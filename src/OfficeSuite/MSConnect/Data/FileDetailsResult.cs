namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// An item of the drive with its share state.
/// </summary>
public sealed class FileDetailsResult : FileResult
{
    /// <summary>Whom the item's public link lets in, as the server names it; see <see cref="ShareAccessFactory"/>.</summary>
    public string? PublicAccess { get; init; }

    /// <summary>How the item is shared; null when it is not.</summary>
    public ShareInformation? ShareInformation { get; init; }
}

/// <summary>
/// How an item is shared.
/// </summary>
/// <param name="PublicShareLink">The link that lets people in.</param>
public sealed record ShareInformation(string PublicShareLink);
