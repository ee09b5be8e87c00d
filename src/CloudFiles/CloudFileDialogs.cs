using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Presentation.Sharing;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The dialogs the cloud file listing's share and rename/delete actions show, with their
/// notices.
/// </summary>
public sealed class CloudFileDialogs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CloudFileDialogs"/> class.
    /// </summary>
    public CloudFileDialogs(
        IDialog<ShareFileViewModel, ShareCloudItemRequest> shareDialog,
        IAnsweringDialog<RenameCloudItemViewModel, string, RenameCloudItemRequest> renameDialog,
        IQuestion<DeleteCloudItem, OkCancel> confirmDelete,
        INotice<CloudItemInUse> inUseNotice,
        INotice<CloudItemDeleteFailed> deleteFailedNotice,
        INotice<RenameBlockedByOpenDocument> renameBlockedNotice,
        INotice<GenericError> genericErrorNotice)
    {
        // Every dialog and notice is required, so the share, rename and delete actions can show
        // any of them without a null check.
        System.ArgumentNullException.ThrowIfNull(shareDialog);
        System.ArgumentNullException.ThrowIfNull(renameDialog);
        System.ArgumentNullException.ThrowIfNull(confirmDelete);
        System.ArgumentNullException.ThrowIfNull(inUseNotice);
        System.ArgumentNullException.ThrowIfNull(deleteFailedNotice);
        System.ArgumentNullException.ThrowIfNull(renameBlockedNotice);
        System.ArgumentNullException.ThrowIfNull(genericErrorNotice);
        this.ShareDialog = shareDialog;
        this.RenameDialog = renameDialog;
        this.ConfirmDelete = confirmDelete;
        this.InUseNotice = inUseNotice;
        this.DeleteFailedNotice = deleteFailedNotice;
        this.RenameBlockedNotice = renameBlockedNotice;
        this.GenericErrorNotice = genericErrorNotice;
    }

    /// <summary>
    /// The share dialog, fed the file being shared.
    /// </summary>
    public IDialog<ShareFileViewModel, ShareCloudItemRequest> ShareDialog { get; }

    /// <summary>
    /// The rename dialog: fed the item being renamed; it answers with the new name.
    /// </summary>
    public IAnsweringDialog<RenameCloudItemViewModel, string, RenameCloudItemRequest> RenameDialog { get; }
    /// <summary>
    /// Asked before a delete; the item is deleted only on the OK answer.
    /// </summary>
    public IQuestion<DeleteCloudItem, OkCancel> ConfirmDelete { get; }
    /// <summary>
    /// Shown when a delete is refused because the item is open in the editor.
    /// </summary>
    public INotice<CloudItemInUse> InUseNotice { get; }
    /// <summary>
    /// Shown when a delete fails for any other reason.
    /// </summary>
    public INotice<CloudItemDeleteFailed> DeleteFailedNotice { get; }
    /// <summary>
    /// Shown when a rename is refused because the item is open in the editor.
    /// </summary>
    public INotice<RenameBlockedByOpenDocument> RenameBlockedNotice { get; }

    /// <summary>
    /// The generic "Something went wrong" notice.
    /// </summary>
    public INotice<GenericError> GenericErrorNotice { get; }
}
