namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// An item another account shared with the caller.
/// </summary>
public sealed class SharedFileResult : FileResult
{
    /// <summary>When the item was shared with the caller, in milliseconds since 1970 (UTC); null when the server gave none.</summary>
    public long? SharedWithMeDate { get; init; }

    /// <summary>The account that shared the item.</summary>
    public FileOwner? Owner { get; init; }
}

/// <summary>
/// The account an item belongs to, as the server names it.
/// </summary>
/// <param name="Name">The account holder's name, when known.</param>
/// <param name="Email">The account's email, when known.</param>
public sealed record FileOwner(string? Name, string? Email);
