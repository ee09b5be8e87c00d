namespace MiraLor.Cloud;

/// <summary>
/// A drive item's identity: the account that owns it and its key in that account's drive.
/// </summary>
public sealed record FileId(string Account, string Key)
{
    /// <summary>The drive server's id of the same item.</summary>
    public static implicit operator OfficeSuite.MSConnect.Data.FileId(FileId id) => new() { Account = id.Account, Key = id.Key };
}
