namespace QuareFen.Presentation.CloudFiles;

using MiraLor.Cloud;

/// <summary>
/// A row shown by any screen that browses the user's cloud files.
/// </summary>
/// <remarks>Built by <see cref="CloudFileItemFactory"/> from an MSConnect file listing.</remarks>
public sealed class CloudFileItem : FileItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CloudFileItem"/> class.
    /// </summary>
    /// <remarks>
    /// The <paramref name="ownerName"/> is null when the row is no share at all.
    /// </remarks>
    public CloudFileItem(FileId fileId, string name, bool isFolder, System.DateTimeOffset modified, System.DateTimeOffset? sharedOn, string? ownerName)
        : base(name, isFolder, modified)
    {
        // The server identity is required; name, folder flag and date are checked by the base.
        System.ArgumentNullException.ThrowIfNull(fileId, nameof(fileId));
        FileId = fileId;
        // Both may be null: a row built from a plain listing carries neither.
        SharedOn = sharedOn;
        OwnerName = ownerName;
    }

    /// <summary>
    /// Gets the file's identity as the server lists it.
    /// </summary>
    public FileId FileId { get; }

    /// <summary>
    /// Gets the local time the signed-in user was given access to the item, or
    /// null when the server gave none.
    /// </summary>
    public System.DateTimeOffset? SharedOn { get; }

    /// <summary>
    /// Gets the name of the account the item is shared from, or null when the row is no share
    /// at all. Falls back to the owner's email when a share record carries no name.
    /// </summary>
    public string? OwnerName { get; }
}
