namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// An item of the drive as the drive's server describes it.
/// </summary>
public class FileResult
{
    /// <summary>The account that owns the item.</summary>
    public string Account { get; init; } = string.Empty;

    /// <summary>The item's key in its owner's drive.</summary>
    public string Key { get; init; } = string.Empty;

    /// <summary>The item's name; a folder's ends with "/".</summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>The item's link, which lets people in once the item is shared.</summary>
    public string URL { get; init; } = string.Empty;

    /// <summary>When the item last changed, in milliseconds since 1970 (UTC).</summary>
    public long Modified { get; init; }

    /// <summary>Whether the item is a folder: its name ends with "/".</summary>
    public bool IsDirectory => Name.EndsWith('/');

    /// <summary>The id of the item.</summary>
    public FileId ID => new() { Account = Account, Key = Key, Name = Name };
}
