namespace QuareFen.Presentation.CloudFiles;

using MiraLor.Cloud;

/// <summary>
/// One entry of the path crumb over the cloud rows of the cloud browser.
/// </summary>
/// <remarks>Stateless: it holds no listing and listens to nothing.</remarks>
public sealed class CloudFolderCrumb : FolderCrumb
{
    /// <summary>
    /// Private, so a crumb comes only from For or Root and never points at a file.
    /// </summary>
    private CloudFolderCrumb(string account, string key, string name, bool isRoot)
        : base(name, isRoot)
    {
        this.Account = account;
        this.Key = key;
    }

    /// <summary>
    /// Gets the account of the folder the crumb opens; empty for the root.
    /// </summary>
    public string Account { get; }
    /// <summary>
    /// The server key of the folder the crumb opens; empty for the root.
    /// </summary>
    public string Key { get; }

    /// <summary>
    /// Gets the crumb that opens the given folder.
    /// </summary>
    public static CloudFolderCrumb For(CloudFileItem folder)
    {
        System.ArgumentNullException.ThrowIfNull(folder, nameof(folder));
        // Only folders can be opened as a crumb, so a file never becomes a path entry.
        if (!folder.IsFolder)
        {
            throw new System.ArgumentException("Only a folder can be opened as a crumb.", nameof(folder));
        }

        // The crumb copies the account and key, so it needs no reference to the row it came from.
        return new CloudFolderCrumb(folder.FileId.Account, folder.FileId.Key, folder.Name, false);
    }

    /// <summary>
    /// Gets the crumb that returns to the cloud root.
    /// </summary>
    public static CloudFolderCrumb Root { get; } = new CloudFolderCrumb(string.Empty, string.Empty, string.Empty, true);
}
