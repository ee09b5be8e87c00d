using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.MSConnect;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.FileNames;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Presentation.Sharing;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Home;
using FileId = OfficeSuite.MSConnect.Data.FileId;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The open screen's TelreZo page, listing the folders and files under the TelreZo sync root
/// straight from the local disk. Everything past the listing comes from BrowserViewModelBase.
/// The listing lets through what the kinds filter offers.
/// </summary>
public sealed class OpenLocalMyFilesViewModel : BrowserViewModelBase
{
    private readonly CloudFileKinds kinds;
    private readonly IFolderOpener folderOpener;
    private readonly TimeProvider timeProvider;
    private readonly CloudFileDialogs dialogs;
    private readonly IUserProvider userProvider;
    private readonly IOpenCloudDocuments openDocuments;
    private readonly ITelreZoIntegration telreZo;

    public string SyncRoot { get; }
    public override bool CanOpenInFileExplorer => true;

    public OpenLocalMyFilesViewModel(
        string syncRoot,
        CloudFileKinds kinds,
        ILocalFileOpener fileOpener,
        ITelreZoWebsite website,
        IFolderOpener folderOpener,
        TimeProvider timeProvider,
        ILogger logger,
        CloudFileDialogs dialogs,
        IUserProvider userProvider,
        IOpenCloudDocuments openDocuments,
        ITelreZoIntegration telreZo)
        : base(LocalFolderCrumb.Root(syncRoot), fileOpener, website, logger)
    {
        ArgumentNullException.ThrowIfNull(kinds);
        ArgumentNullException.ThrowIfNull(folderOpener);
        ArgumentNullException.ThrowIfNull(timeProvider);
        ArgumentNullException.ThrowIfNull(dialogs);
        ArgumentNullException.ThrowIfNull(userProvider);
        ArgumentNullException.ThrowIfNull(openDocuments);
        ArgumentNullException.ThrowIfNull(telreZo);
        SyncRoot = syncRoot;
        this.kinds = kinds;
        this.folderOpener = folderOpener;
        this.timeProvider = timeProvider;
        this.dialogs = dialogs;
        this.userProvider = userProvider;
        this.openDocuments = openDocuments;
        this.telreZo = telreZo;
        // Share, rename and delete act only on entries this list made from the disk; any other
        // item leaves the commands disabled.
        ShareCommand = new AsyncRelayCommand<FileItem>(ShareAsync, item => item is LocalFileItem);
        RenameCommand = new AsyncRelayCommand<FileItem>(RenameAsync, item => item is LocalFileItem);
        DeleteCommand = new AsyncRelayCommand<FileItem>(DeleteAsync, item => item is LocalFileItem);
    }

    protected override async IAsyncEnumerable<IReadOnlyList<FileItem>> ListFolderAsync(
        FolderCrumb folder,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // The TelreZo sync folder is on the local disk; the listing still stays off the UI thread.
        if (folder is not LocalFolderCrumb localFolder)
        {
            throw new ArgumentException("A local list lists only its own crumbs.", nameof(folder));
        }

        // The enumeration runs on a pool thread and yields one batch, so the base class gets the
        // whole folder at once; cancellation stops it between entries.
        yield return await Task.Run(() => Read(localFolder.Path, cancellationToken), cancellationToken);
    }

    /// <summary>
    /// Only folders from this list become crumbs, since the crumb carries the local path that the
    /// next listing reads.
    /// </summary>
    protected override FolderCrumb CrumbFor(FileItem folder) =>
        folder is LocalFileItem local ? LocalFolderCrumb.For(local) : throw new ArgumentException(
            "A local list makes crumbs only for its own folders.", nameof(folder));

    protected override void OpenFile(FileItem file, IEnumerable<FolderCrumb> folders)
    {
        // A TelreZo file already synced to disk; opening it is opening the local file.
        if (file is LocalFileItem local)
        {
            // The open runs without being awaited, so the listing stays responsive; a failure is
            // only logged.
            FileOpener.OpenOrRecoverLocalFile(local.Path).Forget(Logger);
        }
    }

    protected override async Task OpenInFileExplorerCoreAsync()
    {
        try
        {
            // The sync folder opens where it exists; otherwise TelreZo is started instead.
            if (Directory.Exists(SyncRoot))
            {
                // The folder is checked first because File Explorer cannot open a sync root that
                // does not exist yet.
                await this.folderOpener.OpenAsync(SyncRoot);
            }
            else
            {
                await this.telreZo.StartTelreZo();
            }
        }
        catch (Exception exception)
        {
            Logger.LogError("The TelreZo file list failed to open its folder in File Explorer.", exception);
            await this.dialogs.GenericErrorNotice.ShowAsync(new GenericError());
        }
    }

    private async Task ShareAsync(FileItem? item)
    {
        // A command can still fire for an item a refresh has already removed, so stale entries are
        // dropped here.
        if (item is not LocalFileItem local || !Items.Contains(item))
        {
            return;
        }
        FileId? driveFile;
        try
        {
            // The lookup goes out to TelreZo, so it can throw as well as come back empty; both
            // cases end in the same generic error.
            driveFile = await SyncedDriveFileAsync(local);
        }
        catch (Exception exception)
        {
            Logger.LogError("The TelreZo file list failed to find an item's TelreZo file.", exception);
            await dialogs.GenericErrorNotice.ShowAsync(new GenericError());
            return;
        }
        if (driveFile is null)
        {
            await dialogs.GenericErrorNotice.ShowAsync(new GenericError());
            return;
        }
        await dialogs.ShareDialog.ShowAsync(new ShareCloudItemRequest(driveFile, local.Name, local.IsFolder));
    }

    private async Task RenameAsync(FileItem? item)
    {
        if (item is not LocalFileItem local || !Items.Contains(item))
        {
            // The entry is no longer in the list.
            return;
        }
        // Folders are not checked, since the open-documents record is keyed by file path.
        if (!local.IsFolder && openDocuments.IsOpen(local.Path))
        {
            // Moving a file open in an editor would leave the editor saving to the old path.
            await dialogs.RenameBlockedNotice.ShowAsync(new RenameBlockedByOpenDocument(local.Name));
            return;
        }
        // A path taken from a listed entry always has a parent folder, so this is never null.
        var folder = Path.GetDirectoryName(local.Path)!;
        var request = new RenameCloudItemRequest(
            local.Name,
            local.IsFolder,
            new LocalNameValidator(folder, local.IsFolder ? null : Path.GetExtension(local.Path)));
        var newName = await dialogs.RenameDialog.ShowAsync(request);
        if (newName is null)
        {
            return;
        }
        // The dialog returns a bare name, and the item stays in its own folder.
        var newPath = Path.Combine(folder, newName);
        try
        {
            await Task.Run(() =>
            {
                if (local.IsFolder)
                {
                    Directory.Move(local.Path, newPath);
                }
                else
                {
                    File.Move(local.Path, newPath);
                }
            });
        }
        catch (Exception exception)
        {
            Logger.LogError("The TelreZo file list failed to rename an item.", exception);
            await dialogs.GenericErrorNotice.ShowAsync(new GenericError());
            return;
        }
        // The entry is swapped in place with the new path and keeps its old modified time, so the
        // list needs no new read.
        ReplaceItem(local, new LocalFileItem(newPath, newName, local.IsFolder, local.Modified));
    }

    private async Task DeleteAsync(FileItem? item)
    {
        if (item is not LocalFileItem local || !Items.Contains(item))
        {
            return;
        }
        // The user confirms before the open check, so a file that is in use is reported only after
        // they have said yes.
        if (await dialogs.ConfirmDelete.AskAsync(new DeleteCloudItem(local.Name, local.IsFolder)) != OkCancel.Ok)
        {
            return;
        }
        if (!local.IsFolder && openDocuments.IsOpen(local.Path))
        {
            // Only files are checked for being open in an editor.
            await dialogs.InUseNotice.ShowAsync(new CloudItemInUse(local.Name));
            return;
        }
        try
        {
            await Task.Run(() =>
            {
                if (local.IsFolder)
                {
                    // The non-recursive delete throws on a folder that still has contents, and
                    // that lands in the failed notice.
                    Directory.Delete(local.Path);
                }
                else
                {
                    File.Delete(local.Path);
                }
            });
        }
        catch (Exception exception)
        {
            // The item is still there, whether a folder was not empty or a file was locked.
            Logger.LogError("The TelreZo file list failed to delete an item.", exception);
            await dialogs.DeleteFailedNotice.ShowAsync(new CloudItemDeleteFailed(local.Name));
            return;
        }
        // The entry leaves the list only after the disk delete succeeds.
        RemoveItem(local);
    }

    /// <summary>
    /// The FileId of an item TelreZo has synced, or null where there is no signed-in account or
    /// TelreZo reports no synced file with a key; looked up at the moment of the action, not
    /// stored on the item.
    /// </summary>
    private async Task<FileId?> SyncedDriveFileAsync(LocalFileItem item)
    {
        var account = userProvider.User?.Account;
        if (string.IsNullOrEmpty(account))
        {
            return null;
        }
        // The path is resolved when the action runs, so a file that synced after the listing can
        // still be shared.
        var result = await telreZo.TryGetSyncedFileByPath(account, item.Path, CancellationToken.None);
        var synced = result is { IsSuccess: true, Response: { } response } ? response : null;
        // An empty key counts as not synced; without a key there is no FileId that sharing could
        // use.
        return synced is { Key: { Length: > 0 } key } ? new FileId { Account = account, Key = key } : null;
    }

    private List<FileItem> Read(string path, CancellationToken cancellationToken)
    {
        var items = new List<FileItem>();
        foreach (var entry in new DirectoryInfo(path).EnumerateFileSystemInfos())
        {
            // The check sits inside the loop so a large folder can stop partway through.
            cancellationToken.ThrowIfCancellationRequested();
            if (TryCreate(entry) is { } item)
            {
                items.Add(item);
            }
        }
        return items;
    }

    private LocalFileItem? TryCreate(FileSystemInfo entry)
    {
        try
        {
            // Hidden entries stay out, as do the kinds the filter does not offer.
            var attributes = entry.Attributes;
            var folder = attributes.HasFlag(FileAttributes.Directory);
            // Reading Attributes can throw if the entry has gone, which the catch below handles.
            if (attributes.HasFlag(FileAttributes.Hidden) || !kinds.Offers(entry.Name, folder))
            {
                return null;
            }
            // The last write time, shown in the local time zone.
            var modified = TimeZoneInfo.ConvertTime(
                new DateTimeOffset(entry.LastWriteTimeUtc, TimeSpan.Zero), timeProvider.LocalTimeZone);
            return new LocalFileItem(entry.FullName, entry.Name, folder, modified);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // An entry that vanished or got locked between the enumeration and this read;
            // the rest of the listing stays.
            return null;
        }
    }
}
