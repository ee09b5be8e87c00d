namespace MiraLor.Cloud;

/// <summary>
/// A drive item's identity: the account that owns it and its key in that account's drive.
/// </summary>
public sealed record FileId(string Account, string Key);
