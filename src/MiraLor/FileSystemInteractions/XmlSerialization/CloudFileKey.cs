namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>A drive file opened under the signed-in <paramref name="Account"/>.</summary>
public sealed record CloudFileKey(string Account, CloudFileId FileId) : FileKey
{
    /// <summary>Names the drive file <paramref name="key"/> of <paramref name="fileAccount"/>.</summary>
    public CloudFileKey(string account, string fileAccount, string key)
        : this(account, new CloudFileId(fileAccount, key))
    {
    }

    /// <summary>The file's version when one other than the latest is open; null for the latest.</summary>
    public string? Version { get; init; }
}
