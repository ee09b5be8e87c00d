using OfficeSuite.MSConnect.Data;

namespace MiraLor.FileOpening;

/// <summary>
/// A drive file to open: the signed-in account it is opened under and the file it names.
/// </summary>
public sealed class DriveFile
{
    /// <summary>Describes a drive file to open.</summary>
    /// <param name="account">The signed-in account the file is opened under.</param>
    /// <param name="fileAccount">The account that owns the file.</param>
    /// <param name="key">The file's key in its owner's drive.</param>
    /// <param name="name">The file's name.</param>
    /// <param name="filePath">The path of the folder the file is in, as shown.</param>
    /// <param name="previousVersion">The file's version the editor starts from; null for the latest.</param>
    public DriveFile(string account, string fileAccount, string key, string name, string filePath, string? previousVersion = null)
    {
        Account = account;
        FileId = new FileId { Account = fileAccount, Key = key, Name = name };
        Name = name;
        FilePath = filePath;
        PreviousVersion = previousVersion;
    }

    /// <summary>The signed-in account the file is opened under.</summary>
    public string Account { get; }

    /// <summary>The drive server's id of the file: its owner, key and name.</summary>
    public FileId FileId { get; }

    /// <summary>The file's name.</summary>
    public string Name { get; }

    /// <summary>The path of the folder the file is in, as shown.</summary>
    public string FilePath { get; }

    /// <summary>The file's version the editor starts from; null for the latest.</summary>
    public string? PreviousVersion { get; }
}
