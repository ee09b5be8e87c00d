using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.FileNames;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Presentation.Sharing;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.Home;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.MSConnect;
using QuareFen.MSConnect.Login;
using OfficeSuite.MSConnect.Data;
using MiraLor.FileSystemInteractions.XmlSerialization;
using OfficeSuite.MSConnect.Contracts;
using System.IO;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The open page's browser over the user's own TelreZo, with share, rename and delete on its items.
/// </summary>
public sealed partial class OpenCloudMyFilesViewModel : CloudBrowserViewModel
{
    private readonly ICloudMyFilesSource source;
    private readonly CloudFileDialogs dialogs;
    private readonly IOpenCloudDocuments openDocuments;
    private readonly IRecoveryFilesManager recoveryFiles;

    /// <param name="source">The folders' listing.</param>
    /// <param name="userProvider">Which account the TelreZo is for.</param>
    /// <param name="fileOpener">How a file is opened, for this open page.</param>
    /// <param name="website">The TelreZo website.</param>
    /// <param name="logger">The diagnostics logger.</param>
    /// <param name="dialogs">The dialogs shown for the items' actions.</param>
    /// <param name="openDocuments">Which of the files are open.</param>
    /// <param name="recoveryFiles">The records of the documents unsaved changes were recovered for.</param>
    public OpenCloudMyFilesViewModel(
        ICloudMyFilesSource source,
        IUserProvider userProvider,
        ILocalFileOpener fileOpener,
        ITelreZoWebsite website,
        ILogger logger,
        CloudFileDialogs dialogs,
        IOpenCloudDocuments openDocuments,
        IRecoveryFilesManager recoveryFiles)
        : base(source, userProvider, fileOpener, website, logger)
    {
        ArgumentNullException.ThrowIfNull(dialogs);
        ArgumentNullException.ThrowIfNull(openDocuments);
        ArgumentNullException.ThrowIfNull(recoveryFiles);

        this.source = source;
        this.dialogs = dialogs;
        this.openDocuments = openDocuments;
        this.recoveryFiles = recoveryFiles;

        // The command checks only the item's type; whether the item is still shown is checked when
        // the command runs.
        ShareCommand = new AsyncRelayCommand<FileItem>(ShareAsync, item => item is CloudFileItem);
        RenameCommand = new AsyncRelayCommand<FileItem>(RenameAsync, item => item is CloudFileItem);
        DeleteCommand = new AsyncRelayCommand<FileItem>(DeleteAsync, item => item is CloudFileItem);
    }

    private async Task ShareAsync(FileItem? item)
    {
        // An item no longer in Items, for example one deleted meanwhile, is ignored instead of
        // being acted on.
        if (item is not CloudFileItem cloudItem || !Items.Contains(item))
            return;

        // A new FileId is built from the item's account and key for the share dialog's request.
        FileId id = new() { Account = cloudItem.FileId.Account, Key = cloudItem.FileId.Key };

        await dialogs.ShareDialog.ShowAsync(new ShareCloudItemRequest(id, cloudItem.Name, cloudItem.IsFolder));
    }

    private async Task RenameAsync(FileItem? item)
    {
        if (item is not CloudFileItem cloudItem || !Items.Contains(item))
            return;

        // A file that is open is not renamed.
        if (!cloudItem.IsFolder && openDocuments.IsOpen(cloudItem.FileId))
        {
            await dialogs.RenameBlockedNotice.ShowAsync(new RenameBlockedByOpenDocument(cloudItem.Name));
            return;
        }

        // The new name must not be one already shown in this folder.
        CloudNameValidator validator = new(Items.Select(shown => shown.Name), cloudItem.IsFolder ? null : Path.GetExtension(cloudItem.Name));
        RenameCloudItemRequest request = new(cloudItem.Name, cloudItem.IsFolder, validator);

        // A null name means the dialog was cancelled, and nothing is sent.
        string? newName = await dialogs.RenameDialog.ShowAsync(request);
        if (newName is null)
            return;

        try
        {
            // No cancellation token is passed, so the rename cannot be cancelled once sent.
            await source.RenameAsync(cloudItem, newName, default);
        }
        catch (Exception ex)
        {
            Logger.LogError("The TelreZo file list failed to rename an item.", ex);
            await dialogs.GenericErrorNotice.ShowAsync(new GenericError());
            return;
        }

        // The list is updated only after the service accepts the rename, using the name as typed;
        // the trailing "/" for folders is added only in the request.
        ReplaceItem(cloudItem, new CloudFileItem(cloudItem.FileId, newName, cloudItem.IsFolder, cloudItem.Modified, cloudItem.SharedOn, cloudItem.OwnerName));
    }

    private async Task DeleteAsync(FileItem? item)
    {
        if (item is not CloudFileItem cloudItem || !Items.Contains(item))
            return;

        // Confirmation comes before the in-use check, so the user confirms first and may then be
        // told the item is open.
        OkCancel choice = await dialogs.ConfirmDelete.AskAsync(new DeleteCloudItem(cloudItem.Name, cloudItem.IsFolder));
        if (choice != OkCancel.Ok)
            return;

        // An item that is open is not deleted.
        if (openDocuments.IsOpen(cloudItem.FileId))
        {
            await dialogs.InUseNotice.ShowAsync(new CloudItemInUse(cloudItem.Name));
            return;
        }

        try
        {
            await source.DeleteAsync(cloudItem, default);
        }
        catch (Exception ex)
        {
            Logger.LogError("The TelreZo file list failed to delete an item.", ex);
            await dialogs.DeleteFailedNotice.ShowAsync(new CloudItemDeleteFailed(cloudItem.Name));
            return;
        }

        // The item leaves the list only after a successful delete; on failure the list is left
        // unchanged.
        RemoveItem(cloudItem);
        // The record is dropped after the item is removed; this step logs its own errors, so a
        // failure here cannot undo the delete.
        ForgetRecoveryRecord(cloudItem);
    }

    /// <summary>
    /// Drops the recovery record kept for the deleted item, keyed by the signed-in account and the item's key.
    /// </summary>
    private void ForgetRecoveryRecord(CloudFileItem item)
    {
        try
        {
            // The key uses the signed-in account for both parts, not the item's own account.
            string account = UserProvider.User.Account;
            FileKey key = new CloudFileKey(account, new CloudFileId(account, item.FileId.Key));

            // Remove is called only for a record that exists, so deleting a file with no recovery
            // record does nothing here.
            if (recoveryFiles.Contains(key))
                recoveryFiles.Remove(key);
        }
        catch (Exception ex)
        {
            Logger.LogError("The TelreZo file list failed to forget a deleted file's recovery record.", ex);
        }
    }
}
