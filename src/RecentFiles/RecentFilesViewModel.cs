/*
 * Builds one merged list of recently used and pinned items (local files, shared links and drive
 * files) and keeps the bound Items collection in step with it. LoadAsync creates or reuses a
 * per-user RecentFilesService and fills allItems from its stored data. For a signed-in user it
 * then syncs with the server and re-reads the data if the sync reports a change. Account events
 * and the service's Changed event trigger further reloads through the dispatcher. Changes to
 * allItems are followed by RefreshItems, which picks items by the current RecentsType, sorts and
 * groups them, then patches Items in place. IsCloudFilesUpdating is a busy flag shared by loads,
 * paging and drive pin, unpin and remove; a load that arrives while it is set is deferred through
 * reloadPending.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.MSConnect;
using QuareFen.MSConnect.EventArguments;
using QuareFen.MSConnect.Login;
using QuareFen.RecentFiles;
using QuareFen.RecentFiles.DataFilters;
using QuareFen.RecentFiles.JsonSerialization;
using QuareFen.RecentFiles.Scheduling;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.MSConnect.Data;
using OfficeSuite.MSConnect.Exceptions;
using OfficeSuite.MSConnect.Extensions;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.ShareFiles;
using System.Net;
using QuareFen.Presentation.Sharing;
using QuareFen.RecentFiles.Extensions;
using MiraLor.Utils;
// The drive server's id, which a DriveFile holds; MiraLor.Cloud has a FileId of its own.
using FileId = OfficeSuite.MSConnect.Data.FileId;

namespace QuareFen.Presentation.RecentFiles;

public partial class RecentFilesViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Used only when opening a drive file, to look for a synced local copy by the file id's
    /// account and key.
    /// </summary>
    protected readonly ITelreZoIntegration telreZoIntegration;
    /// <summary>
    /// Page size asked of the server when the user loads more recents; favourites are paged five at
    /// a time.
    /// </summary>
    private const int RecentChunkSize = 20;
    private const int FavoritesChunkSize = 5;
    private readonly IMSConnectService msConnectService;
    private readonly ILogger logger;
    private readonly IRecentFilesDialogs dialogs;
    private readonly IShareFileService shareFileService;
    private readonly ILocalFileOpener localFileOpener;
    private readonly IDateTimeProvider dateTimeProvider;
    private readonly IDispatcher dispatcher;
    private readonly IRecentFileFilter filter;
    /// <summary>
    /// Builds a RecentFilesService for a user; EnsureServiceCreated calls it again whenever the
    /// signed-in account or token no longer matches the current service's user.
    /// </summary>
    private readonly Func<User, RecentFilesService> serviceFactory;
    /// <summary>
    /// Server paging cursors left by the last page read. A null or empty cursor means no further
    /// page, as IsLastPageReached decides.
    /// </summary>
    private string? nextRecentsCursor;
    private string? nextFavoritesCursor;
    /// <summary>
    /// Null until the first EnsureServiceCreated. The commands dereference it with !, so they rely
    /// on a load having created it first.
    /// </summary>
    private RecentFilesService? service;
    /// <summary>
    /// The full, unfiltered set of items from all sources; Items shows only the part chosen by
    /// recentsType. One drive file can appear twice here: once as a recent entry and once as a
    /// favourite entry whose IsRecent is false.
    /// </summary>
    private readonly List<RecentFileViewModel> allItems = new();
    /// <summary>
    /// Ids of drive files loaded or added as favourites, compared with FileIdEqualityComparer;
    /// NotDuplicateItems uses it to hide a recent drive entry whose file is also in the favourite
    /// list.
    /// </summary>
    private readonly HashSet<FileId> favoriteIds = new(new FileIdEqualityComparer());
    private readonly RecentFilesComparer recentFilesComparer = new();
    private RecentsType recentsType;
    /// <summary>
    /// Set by the first LoadAsync; until then account and store events do not reload anything.
    /// </summary>
    private bool loadRequested;
    /// <summary>
    /// Checked by the store-change callback, which can still be queued on the dispatcher after
    /// Dispose has run.
    /// </summary>
    private bool disposed;
    private bool reloadPending;

    /// <summary>
    /// Bound collection. SyncItems edits it in place rather than replacing it, so existing item
    /// instances stay in the view.
    /// </summary>
    public ObservableCollection<RecentFileViewModel> Items { get; } = new();

    /// <summary>
    /// Raised at the end of each RefreshItems, once Items matches the new selection and order.
    /// </summary>
    public event EventHandler? ItemsRefreshed;
    /// <summary>
    /// The generated setter re-queries CanExecute on the listed commands, so drive pin, unpin,
    /// remove and both load-more commands turn off while any cloud work runs.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PinDriveFileCommand))]
    [NotifyCanExecuteChangedFor(nameof(UnpinDriveFileCommand))]
    [NotifyCanExecuteChangedFor(nameof(RemoveDriveFileCommand))]
    [NotifyCanExecuteChangedFor(nameof(LoadMoreRecentsCommand))]
    [NotifyCanExecuteChangedFor(nameof(LoadMoreFavoritesCommand))]
    public partial bool IsCloudFilesUpdating { get; private set; }

    /// <summary>
    /// True while the server reports another page of drive recents; LoadFromData forces it to false
    /// for a signed-out user.
    /// </summary>
    [ObservableProperty]
    public partial bool HasMoreCloudRecents { get; private set; }

    [ObservableProperty]
    public partial bool HasMoreCloudFavorites { get; private set; }

    public IRelayCommand<RecentFileViewModel> OpenRecentItemCommand { get; }
    public IRelayCommand<RecentSharedLinkViewModel> PinSharedLinkCommand { get; }
    public IRelayCommand<RecentSharedLinkViewModel> UnpinSharedLinkCommand { get; }
    public IRelayCommand<RecentSharedLinkViewModel> RemoveSharedLinkCommand { get; }
    public IRelayCommand<RecentSharedLinkViewModel> OpenSharedLinkCommand { get; }
    public IRelayCommand<RecentCloudFileViewModel> PinDriveFileCommand { get; }
    public IRelayCommand<RecentCloudFileViewModel> UnpinDriveFileCommand { get; }
    public IRelayCommand<RecentCloudFileViewModel> RemoveDriveFileCommand { get; }
    public IRelayCommand<RecentCloudFileViewModel> OpenDriveFileCommand { get; }
    public IRelayCommand<RecentLocalFileViewModel> RemoveLocalFileCommand { get; }
    public IRelayCommand<RecentLocalFileViewModel> PinLocalFileCommand { get; }
    public IRelayCommand<RecentLocalFileViewModel> UnpinLocalFileCommand { get; }
    public IRelayCommand<RecentLocalFileViewModel> OpenLocalFileCommand { get; }
    public IRelayCommand<RecentCloudFileViewModel> ShareDriveFileCommand { get; }
    public IRelayCommand<RecentCloudFileViewModel> EmailDriveFileCommand { get; }
    public IRelayCommand<RecentCloudFileViewModel> ZipAndEmailDriveFileCommand { get; }
    public IRelayCommand<RecentSharedLinkViewModel> EmailSharedLinkCommand { get; }
    public IRelayCommand<RecentSharedLinkViewModel> ZipAndEmailSharedLinkCommand { get; }
    public IRelayCommand<RecentLocalFileViewModel> ShareLocalFileCommand { get; }
    public IRelayCommand<RecentLocalFileViewModel> EmailLocalFileCommand { get; }
    public IRelayCommand<RecentLocalFileViewModel> ZipAndEmailLocalFileCommand { get; }
    public IRelayCommand LoadMoreRecentsCommand { get; }
    public IRelayCommand LoadMoreFavoritesCommand { get; }

    [ObservableProperty]
    public partial string? Title { get; set; }

    /// <summary>
    /// Checks and stores every dependency, then creates the commands. Only the drive pin, unpin and
    /// remove commands and the two load-more commands are gated by the busy flag. Drive sharing is
    /// gated by ownership. The local and shared-link commands have no CanExecute and are always
    /// enabled.
    /// </summary>
    public RecentFilesViewModel(IMSConnectService msConnectService,
        IRecentFileFilter filter,
        Func<User, RecentFilesService> serviceFactory,
        ITelreZoIntegration telreZoIntegration,
        IShareFileService shareFileService,
        ILocalFileOpener localFileOpener,
        IRecentFilesDialogs dialogs,
        ILogger logger,
        IDateTimeProvider dateTimeProvider,
        IDispatcher dispatcher)
    {
        ArgumentNullException.ThrowIfNull(msConnectService);
        ArgumentNullException.ThrowIfNull(filter);
        ArgumentNullException.ThrowIfNull(serviceFactory);
        ArgumentNullException.ThrowIfNull(telreZoIntegration);
        ArgumentNullException.ThrowIfNull(shareFileService);
        ArgumentNullException.ThrowIfNull(localFileOpener);
        ArgumentNullException.ThrowIfNull(dialogs);
        ArgumentNullException.ThrowIfNull(logger);
        ArgumentNullException.ThrowIfNull(dateTimeProvider);
        ArgumentNullException.ThrowIfNull(dispatcher);

        this.telreZoIntegration = telreZoIntegration;
        this.shareFileService = shareFileService;
        this.msConnectService = msConnectService;
        this.filter = filter;
        this.serviceFactory = serviceFactory;
        this.localFileOpener = localFileOpener;
        this.dialogs = dialogs;
        this.logger = logger;
        this.dateTimeProvider = dateTimeProvider;
        this.dispatcher = dispatcher;

        // Runs before any data is loaded, so this first refresh leaves Items empty but still
        // raises ItemsRefreshed.
        SetFilter(RecentsType.All);

        PinDriveFileCommand = new RelayCommand<RecentCloudFileViewModel>(fileItem => PinDriveFile(fileItem), fileItem => CanSync(fileItem));
        UnpinDriveFileCommand = new RelayCommand<RecentCloudFileViewModel>(fileItem => UnpinDriveFile(fileItem), fileItem => CanSync(fileItem));
        RemoveDriveFileCommand = new RelayCommand<RecentCloudFileViewModel>(fileItem => RemoveDriveRecentFile(fileItem), fileItem => CanSync(fileItem));
        OpenDriveFileCommand = new RelayCommand<RecentCloudFileViewModel>(fileItem => OpenDriveFile(fileItem));

        LoadMoreRecentsCommand = new RelayCommand(LoadMoreRecents, CanExecuteLoadMoreRecents);
        LoadMoreFavoritesCommand = new RelayCommand(LoadMoreFavorites, CanExecuteLoadMoreFavorites);

        // Sharing is enabled only for a drive file not shared by another user; a null parameter
        // yields false.
        ShareDriveFileCommand = new RelayCommand<RecentCloudFileViewModel>(fileItem => ShareDriveFile(fileItem), CanShareDriveFile);
        EmailDriveFileCommand = new RelayCommand<RecentCloudFileViewModel>(fileItem => EmailDriveFile(fileItem));
        ZipAndEmailDriveFileCommand = new RelayCommand<RecentCloudFileViewModel>(fileItem => ZipAndEmailDriveFile(fileItem));

        OpenRecentItemCommand = new RelayCommand<RecentFileViewModel>(OpenRecentItem);
        OpenLocalFileCommand = new RelayCommand<RecentLocalFileViewModel>(fileItem => OpenLocalFile(fileItem));
        RemoveLocalFileCommand = new RelayCommand<RecentLocalFileViewModel>(fileItem => RemoveLocalFile(fileItem));
        PinLocalFileCommand = new RelayCommand<RecentLocalFileViewModel>(fileItem => PinLocalFile(fileItem));
        UnpinLocalFileCommand = new RelayCommand<RecentLocalFileViewModel>(fileItem => UnpinLocalFile(fileItem));
        ShareLocalFileCommand = new RelayCommand<RecentLocalFileViewModel>(fileItem => ShareLocalFile(fileItem));
        EmailLocalFileCommand = new RelayCommand<RecentLocalFileViewModel>(fileItem => EmailLocalFile(fileItem));
        ZipAndEmailLocalFileCommand = new RelayCommand<RecentLocalFileViewModel>(fileItem => ZipAndEmailLocalFile(fileItem));

        UnpinSharedLinkCommand = new RelayCommand<RecentSharedLinkViewModel>(fileItem => UnpinSharedLink(fileItem));
        PinSharedLinkCommand = new RelayCommand<RecentSharedLinkViewModel>(fileItem => PinSharedLink(fileItem));
        RemoveSharedLinkCommand = new RelayCommand<RecentSharedLinkViewModel>(fileItem => RemoveSharedLink(fileItem));
        OpenSharedLinkCommand = new RelayCommand<RecentSharedLinkViewModel>(fileItem => OpenSharedLink(fileItem));
        EmailSharedLinkCommand = new RelayCommand<RecentSharedLinkViewModel>(fileItem => EmailSharedLink(fileItem));
        ZipAndEmailSharedLinkCommand = new RelayCommand<RecentSharedLinkViewModel>(fileItem => ZipAndEmailSharedLink(fileItem));

        // All three account events share one handler, which reloads the whole list.
        this.msConnectService.InitFinished += OnAccountAvailabilityChanged;
        this.msConnectService.SignedIn += OnAccountAvailabilityChanged;
        this.msConnectService.SignedOut += OnAccountAvailabilityChanged;
    }

    public bool IsBusy => IsCloudFilesUpdating;

    /// <summary>
    /// Shows stored data at once, then for a signed-in user syncs with the server and shows the
    /// data again only if the sync returned true. The busy flag covers the whole sequence, so the
    /// guarded commands stay disabled until it ends.
    /// </summary>
    public async Task LoadAsync()
    {
        loadRequested = true;
        if (IsCloudFilesUpdating)
        {
            // A second call while a load or another drive action is in flight never starts a
            // parallel load. It only sets this flag, so any number of overlapping calls collapse
            // into one extra reload, started by EndCloudFilesUpdate when that work ends.
            reloadPending = true; // coalesce: reload once the in-flight work has finished
            return;
        }

        // Done before the flag is raised, so a changed account or token gets a fresh service
        // before its data is read.
        EnsureServiceCreated();

        IsCloudFilesUpdating = true;
        try
        {
            // Local and cached cloud data are shown first, so the list is filled before the
            // network round trip.
            var data = service.GetAllRecentFiles();
            LoadFromData(service.User, data);

            if (service.User.IsLogged)
            {
                // The stored change stamps are passed, so the sync brings only the lists changed since.
                // Both cloud sections are assumed non-null here, since the user is signed in.
                if (await service.SyncData(data.CloudFavoriteFiles!.Changed, data.CloudRecentFiles!.Changed, CancellationToken.None))
                {
                    data = service.GetAllRecentFiles();
                    LoadFromData(service.User, data);
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and not rethrown, so an awaiting caller always sees the task
            // complete.
            logger.LogError("Load recent files failed: ", ex);
        }
        finally
        {
            // Clears the flag even after a failure and starts any reload that was queued
            // meanwhile.
            EndCloudFilesUpdate();
        }
    }

    /// <summary>
    /// Ends a load, load-more, pin, unpin or remove: a load that arrived meanwhile, such as a
    /// sign-out's, found the panel busy and runs now.
    /// </summary>
    private void EndCloudFilesUpdate()
    {
        // The flag must be cleared before the queued LoadAsync runs. Otherwise that load would see
        // the panel still busy and only set reloadPending again instead of loading.
        IsCloudFilesUpdating = false;
        if (reloadPending)
        {
            reloadPending = false;
            // Started without awaiting; its exceptions go to the logger.
            LoadAsync().Forget(logger); // a load arrived mid-flight; run once more
        }
    }

    /// <summary>
    /// Runs the reload through dispatcher.InvokeAsync, so LoadAsync and the collections are touched
    /// on the dispatcher's thread.
    /// </summary>
    private void OnAccountAvailabilityChanged(object? sender, EventArgs e)
    {
        dispatcher.InvokeAsync(() =>
        {
            // Only a view model that was asked to load reloads on account changes.
            if (loadRequested)
                LoadAsync().Forget(logger);
        }).Forget(logger);
    }

    /// <summary>
    /// Unlike an account change, a store change only re-reads stored data: there is no server sync
    /// and no busy flag, so it can run while a drive action is in flight.
    /// </summary>
    private void OnStoreChanged(object? sender, EventArgs e)
    {
        // Marshal to the UI thread.
        dispatcher.InvokeAsync(() =>
        {
            if (disposed || !loadRequested)
                return;
            try
            {
                // May swap in a new service if the signed-in account changed since the last load.
                EnsureServiceCreated();
                LoadFromData(service!.User, service.GetAllRecentFiles());
            }
            catch (Exception ex)
            {
                logger.LogError("Reload recent files failed: ", ex);
            }
        }).Forget(logger);
    }

    /// <summary>
    /// Unhooks every event subscribed by the constructor and by EnsureServiceCreated, and marks the
    /// instance so queued store callbacks return early.
    /// </summary>
    public void Dispose()
    {
        disposed = true;
        msConnectService.InitFinished -= OnAccountAvailabilityChanged;
        msConnectService.SignedIn -= OnAccountAvailabilityChanged;
        msConnectService.SignedOut -= OnAccountAvailabilityChanged;
        if (service is not null)
            service.Changed -= OnStoreChanged;
    }

    /// <summary>
    /// Rebuilds Items from allItems at once, with no server call.
    /// </summary>
    public void SetFilter(RecentsType recentsType)
    {
        this.recentsType = recentsType;

        RefreshItems();
    }

    private bool CanExecuteLoadMoreRecents()
    {
        return !IsCloudFilesUpdating;
    }

    private bool CanExecuteLoadMoreFavorites()
    {
        return !IsCloudFilesUpdating;
    }

    /// <summary>
    /// Runs as an async void command. The busy flag is raised even when no further page exists, and
    /// the list is refreshed after the finally block, whether or not the fetch succeeded.
    /// </summary>
    private async void LoadMoreRecents()
    {
        try
        {
            IsCloudFilesUpdating = true;
            if (HasMoreCloudRecents)
            {
                var user = service!.User;
                // The page is fetched from the API directly, not through the service. LoadFromData
                // clears allItems and rebuilds it from the service's data, so a later reload shows
                // only what that data holds.
                var pager = await FetchRecentFiles(user, nextRecentsCursor, RecentChunkSize, 0, CancellationToken.None);
                AppendDriveRecents(user, pager);
                // The cursor is stored only after a successful append. If the fetch throws, the
                // cursor is unchanged and the next attempt asks for the same page.
                nextRecentsCursor = pager.Cursor;
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to load more recent files: ", ex);
        }
        finally
        {
            EndCloudFilesUpdate();
        }

        RefreshItems();
    }

    /// <summary>
    /// Same flow as LoadMoreRecents, but pages hold five favourites and are restricted to the
    /// filter's FileOpenExtensions.
    /// </summary>
    private async void LoadMoreFavorites()
    {
        try
        {
            IsCloudFilesUpdating = true;
            if (HasMoreCloudFavorites)
            {
                var user = service!.User;
                var pager = await FetchFavoriteFiles(user, nextFavoritesCursor, FavoritesChunkSize, 0, CancellationToken.None);
                AppendDriveFavorites(user, pager);
                nextFavoritesCursor = pager.Cursor;
            }
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to load more favorite files", ex);
        }
        finally
        {
            EndCloudFilesUpdate();
        }

        RefreshItems();
    }

    /// <summary>
    /// HasMoreCloudRecents is updated from the pager even when it carries no items.
    /// </summary>
    private void AppendDriveRecents(User user, ChangedListPager<RecentFileResult> pager)
    {
        if (pager.Items is not null)
        {
            // Appended recents are not added to favoriteIds; only favourites go there.
            allItems.AddRange(pager.Items.Select(item => item.ToRecentCloudFileViewModel(user.Account)).ToList());
        }

        HasMoreCloudRecents = !pager.IsLastPageReached();
    }

    private void AppendDriveFavorites(User user, ChangedListPager<FavoriteFileResult> pager)
    {
        if (pager.Items is not null)
        {
            // AddFavoritesToAllCollections also records each id in favoriteIds and refreshes Items
            // itself.
            AddFavoritesToAllCollections(pager.Items.Select(item => item.ToRecentCloudFileViewModel(user.Account)).ToList());
        }

        HasMoreCloudFavorites = !pager.IsLastPageReached();
    }

    /// <summary>
    /// Each entry is built in its own try, so one bad entry is logged and skipped while the rest
    /// load. A missing access level falls back to "read", and the access date is converted to local
    /// time.
    /// </summary>
    private void Load(IEnumerable<LocalSharedFile>? sharedLinksFiles)
    {
        if (sharedLinksFiles is null)
            return;

        foreach (var item in sharedLinksFiles)
        {
            try
            {
                var access = item.Access ?? "read";
                allItems.Add(new RecentSharedLinkViewModel(item.FileName, item.Account, item.FileKey, item.OwnerName, item.IsFavorite, item.AccessDateUtc.ToLocalTime(), access));
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to load item: ", ex);
            }
        }
    }

    /// <summary>
    /// Builds one entry per stored local path, keyed by that path. For example, a path ending in
    /// "\docs\report.txt" gets the name "report.txt". The stored AccessDateUtc is passed on without
    /// conversion.
    /// </summary>
    private void Load(IEnumerable<LocalRecentFile>? localRecents)
    {
        if (localRecents is null)
            return;

        foreach (var item in localRecents)
        {
            try
            {
                var fileName = Path.GetFileName(item.FilePath);
                var file = new RecentLocalFileViewModel(new LocalFileKey(item.FilePath), fileName, item.FilePath, item.IsFavorite, item.AccessDateUtc);

                allItems.Add(file);
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to add recent files: ", ex);
            }
        }
    }

    /// <summary>
    /// Dispatches by the item's runtime type to the matching open command, checking CanExecute
    /// first. A null or unmatched item does nothing.
    /// </summary>
    private void OpenRecentItem(RecentFileViewModel? item)
    {
        switch (item)
        {
            case RecentLocalFileViewModel localItem:
                if (OpenLocalFileCommand.CanExecute(localItem))
                    OpenLocalFileCommand.Execute(localItem);
                break;
            case RecentCloudFileViewModel cloudItem:
                if (OpenDriveFileCommand.CanExecute(cloudItem))
                    OpenDriveFileCommand.Execute(cloudItem);
                break;
            case RecentSharedLinkViewModel sharedLinkItem:
                if (OpenSharedLinkCommand.CanExecute(sharedLinkItem))
                    OpenSharedLinkCommand.Execute(sharedLinkItem);
                break;
        }
    }

    /// <summary>
    /// Reuses the local pin flow; only the store call differs, which identifies the link by account
    /// and key.
    /// </summary>
    private void PinSharedLink(RecentSharedLinkViewModel fileItem) => PinLocalFile(fileItem, () => service!.PinRecentFile(fileItem.Account, fileItem.FileKey));

    /// <summary>
    /// Pins only an unpinned entry, and only while fewer than 15 local-file and shared-link entries
    /// in allItems are pinned. Drive favourites do not count. With 14 pinned, a 15th pin succeeds.
    /// With 15 pinned, the call does nothing and shows no message.
    /// </summary>
    private async void PinLocalFile(RecentLocalFileViewModelBase fileItem, Action pinAction)
    {
        if (!fileItem.IsFavourite)
        {
            var favoriteItems = allItems.OfType<RecentLocalFileViewModelBase>().Where(item => item.IsFavourite);
            if (favoriteItems.Count() < 15)
            {
                try
                {
                    // The store is updated first; the flag is set only if that succeeds.
                    pinAction();
                    fileItem.IsFavourite = true;
                    RefreshItems();
                }
                catch (InvalidOperationException)
                {
                    // An InvalidOperationException from the store drops the entry from the list
                    // without a dialog. Any other exception is logged, shows the generic error and
                    // leaves the entry as it was.
                    RemoveRecentFromAllCollections(fileItem);
                }
                catch (Exception ex)
                {
                    logger.LogError("Make local favorite failed!", ex);
                    await dialogs.ShowGenericErrorAsync();
                }
            }
        }
    }

    /// <summary>
    /// Mirror of PinSharedLink for unpinning; there is no count limit on this path.
    /// </summary>
    private void UnpinSharedLink(RecentSharedLinkViewModel fileItem) => UnpinLocalFile(fileItem, () => service!.UnpinRecentFile(fileItem.Account, fileItem.FileKey));

    private async void UnpinLocalFile(RecentLocalFileViewModelBase fileItem, Action unpinAction)
    {
        if (fileItem.IsFavourite)
        {
            try
            {
                unpinAction();
                fileItem.IsFavourite = false;
                RefreshItems();
            }
            catch (InvalidOperationException)
            {
                RemoveRecentFromAllCollections(fileItem);
            }
            catch (Exception ex)
            {
                logger.LogError("Make local favorite failed!", ex);
                await dialogs.ShowGenericErrorAsync();
            }
        }
    }

    /// <summary>
    /// Removes from the store first. If that throws, the entry stays in the list and the generic
    /// error is shown.
    /// </summary>
    private async void RemoveSharedLink(RecentSharedLinkViewModel fileItem)
    {
        try
        {
            service!.RemoveRecentFile(fileItem.Account, fileItem.FileKey);
            RemoveRecentFromAllCollections(fileItem);
        }
        catch (Exception ex)
        {
            logger.LogError("Remove shared link failed!", ex);
            await dialogs.ShowGenericErrorAsync();
        }
    }

    /// <summary>
    /// The entry's date moves to now only when the opener reports success.
    /// </summary>
    private async void OpenSharedLink(RecentSharedLinkViewModel fileItem)
    {
        try
        {
            if (await localFileOpener.OpenOrRecoverSharedLink(fileItem.Account, fileItem.FileKey, fileItem.Name!, fileItem.OwnerName!, fileItem.Access))
                MoveToTop(fileItem);
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to open shared link file: ", ex);
        }
    }

    private async void PinDriveFile(RecentCloudFileViewModel fileItem)
    {
        await MakeFavorite(fileItem, true);
    }

    private async void UnpinDriveFile(RecentCloudFileViewModel fileItem)
    {
        await MakeFavorite(fileItem, false);
    }

    /// <summary>
    /// Updates the server first, then the local lists. Pinning a recent entry adds a separate
    /// favourite entry. Unpinning a recent entry removes its favourite counterpart. Unpinning a
    /// favourite entry removes it and clears the flag on its recent counterpart. Pinning an entry
    /// that is already in the favourite list only calls the server.
    /// </summary>
    private async Task MakeFavorite(RecentCloudFileViewModel fileItem, bool favorite)
    {
        IsCloudFilesUpdating = true;
        var ct = CancellationToken.None;
        try
        {
            if (favorite)
            {
                // The favourite record is stamped with the current UTC time and carries the share
                // owner and the cloud file.
                var file = new CloudFavoriteFile
                {
                    Created = UnixTimeConverter.UtcNow(),
                    OwnerName = fileItem.ShareOwnerName!,
                    File = fileItem.GetCloudFile()
                };

                await service!.MarkAsFavorite(file, ct);
            }
            else
            {
                await service!.UnmarkAsFavorite(fileItem.GetCloudFile(), ct);
            }

            if (fileItem.IsRecent)
            {
                if (favorite)
                {
                    // The new favourite-list entry is dated now, so it sorts as the newest
                    // favourite.
                    var recentAsFavorite = new RecentCloudFileViewModel(
                        account: fileItem.DriveFile.Account,
                        isFavourite: true,
                        isRecent: false,
                        lastAccessDate: dateTimeProvider.Now,
                        shareOwnerName: fileItem.ShareOwnerName!,
                        cloudFile: fileItem.GetCloudFile());

                    // Recording the id in favoriteIds makes NotDuplicateItems hide the recent
                    // entry in the All view from now on.
                    AddFavoriteToAllCollections(recentAsFavorite);
                }
                else
                {
                    // Find the favorite counterpart and drop it, so the recent entry shows again.
                    var favoriteCounterpart = Counterpart(fileItem);
                    if (favoriteCounterpart is not null)
                        RemoveFavoriteFromAllCollections(favoriteCounterpart);
                }

                // Set after the lists change, so the recent entry's flag matches the outcome on
                // the server.
                fileItem.IsFavourite = favorite;
            }
            else
            {
                if (!favorite)
                {
                    RemoveFavoriteFromAllCollections(fileItem);

                    // Find the recent counterpart and sync its IsFavourite flag.
                    var recentCounterpart = Counterpart(fileItem);
                    if (recentCounterpart is not null)
                        recentCounterpart.IsFavourite = favorite;
                }
            }
        }
        catch (ServerUnavailableException)
        {
            await dialogs.ShowNoConnectionErrorAsync();
        }
        catch (Exception ex)
        {
            logger.LogError("Make cloud favorite failed!", ex);
            await dialogs.ShowGenericErrorAsync();
        }
        finally
        {
            EndCloudFilesUpdate();
        }

        // Refreshes after the finally block, so Items is rebuilt whether or not the server call
        // succeeded.
        RefreshItems();
    }

    /// <summary>
    /// The entry leaves the list before the server is called and is not put back if the call fails;
    /// the next load rebuilds the list from the service's data.
    /// </summary>
    private async void RemoveDriveRecentFile(RecentCloudFileViewModel fileItem)
    {
        IsCloudFilesUpdating = true;
        RemoveRecentFromAllCollections(fileItem);
        try
        {
            await service!.RemoveRecent(fileItem.DriveFile.FileId, filter.Category, CancellationToken.None);
        }
        catch (ServerUnavailableException)
        {
            await dialogs.ShowNoConnectionErrorAsync();
        }
        catch (Exception ex)
        {
            logger.LogError("Remove cloud recent failed!", ex);
            await dialogs.ShowGenericErrorAsync();
        }
        finally
        {
            EndCloudFilesUpdate();
        }
    }

    /// <summary>
    /// Tries three routes in turn. First a synced local copy found by the file id's account and
    /// key. Otherwise, when the drive file's account differs from the file id's account, the file
    /// is opened as a shared link. Otherwise it is opened as a cloud file. A cancelled open is
    /// ignored silently.
    /// </summary>
    private async void OpenDriveFile(RecentCloudFileViewModel fileItem)
    {
        try
        {
            bool opened;
            var checkResult = await telreZoIntegration.TryGetSyncedFileByKey(fileItem.DriveFile.FileId.Account, fileItem.DriveFile.FileId.Key, CancellationToken.None);
            if (checkResult.IsSuccess)
            {
                opened = await localFileOpener.OpenOrRecoverLocalFile(checkResult.Response!.Path);
            }
            else
            {
                if (fileItem.DriveFile.Account != fileItem.DriveFile.FileId.Account)
                {
                    opened = await localFileOpener.OpenOrRecoverSharedLink(fileItem.DriveFile.FileId.Account, fileItem.DriveFile.FileId.Key, fileItem.DriveFile.Name, fileItem.ShareOwnerName!, fileItem.Access!);
                }
                else
                {
                    opened = await localFileOpener.OpenOrRecoverCloudFile(fileItem.DriveFile);
                }
            }

            if (opened)
                MoveToTop(fileItem);
        }
        catch (OperationCanceledException)
        {

        }
        catch (Exception ex)
        {
            logger.LogError("Failed to open file: ", ex);
        }
    }

    /// <summary>
    /// Ignores its argument; only the busy flag decides.
    /// </summary>
    private bool CanSync(RecentCloudFileViewModel fileItem)
    {
        return !IsCloudFilesUpdating;
    }

    private void UnpinLocalFile(RecentLocalFileViewModel fileItem) => UnpinLocalFile(fileItem, () => service!.UnpinRecentFile(fileItem.FullPath));

    private void PinLocalFile(RecentLocalFileViewModel fileItem) => PinLocalFile(fileItem, () => service!.PinRecentFile(fileItem.FullPath));

    /// <summary>
    /// A failure shows the generic error without logging, and the entry stays in the list.
    /// </summary>
    private async void RemoveLocalFile(RecentLocalFileViewModel fileItem)
    {
        try
        {
            service!.RemoveRecentFile(fileItem.FullPath);
            RemoveRecentFromAllCollections(fileItem);
        }
        catch
        {
            await dialogs.ShowGenericErrorAsync();
        }
    }

    private async void OpenLocalFile(RecentLocalFileViewModel fileItem)
    {
        try
        {
            if (await localFileOpener.OpenOrRecoverLocalFile(fileItem.FullPath))
                MoveToTop(fileItem);
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to open local file: ", ex);
        }
    }

    /// <summary>
    /// Favourite-list drive entries keep their date. Any other entry is re-dated to now and the
    /// list re-sorted. For example, an opened local file from last week takes today's date and its
    /// group is recomputed.
    /// </summary>
    private void MoveToTop(RecentFileViewModel item)
    {
        if (item is RecentCloudFileViewModel { IsRecent: false })
            return;

        item.Date = dateTimeProvider.Now;
        RefreshItems();
    }

    /// <summary>
    /// Only the Email and ZipAndEmail answers act; any other answer closes the dialog with no
    /// effect.
    /// </summary>
    private async void ShareLocalFile(RecentLocalFileViewModel fileItem)
    {
        switch (await dialogs.ShowShareLocalFileAsync(fileItem.FullPath))
        {
            case ShareFileAnswer.Email:
                EmailLocalFile(fileItem);
                break;
            case ShareFileAnswer.ZipAndEmail:
                ZipAndEmailLocalFile(fileItem);
                break;
        }
    }

    /// <summary>
    /// The Guard throws while the busy flag is set. That exception falls into the general catch, so
    /// emailing during a drive pin logs the error and shows the generic dialog.
    /// </summary>
    private async void EmailLocalFile(RecentLocalFileViewModel fileItem)
    {
        try
        {
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");
            await shareFileService.ShareDocumentViaEmail(fileItem.FullPath);
        }
        catch (OperationCanceledException)
        {

        }
        catch (Exception ex)
        {
            logger.LogError("Failed to share document:", ex);
            await dialogs.ShowGenericErrorAsync();
        }
    }

    private async void ZipAndEmailLocalFile(RecentLocalFileViewModel fileItem)
    {
        try
        {
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");
            await shareFileService.ShareZippedDocumentViaEmail(fileItem.FullPath);
        }
        catch (OperationCanceledException)
        {

        }
        catch (Exception ex)
        {
            logger.LogError("Failed to share document:", ex);
            await dialogs.ShowGenericErrorAsync();
        }
    }

    /// <summary>
    /// The link's account, key and name form the file id. The user argument is null because the
    /// account travels inside the id.
    /// </summary>
    private async void EmailSharedLink(RecentSharedLinkViewModel fileItem)
    {
        var fileId = new FileId
        {
            Account = fileItem.Account,
            Key = fileItem.FileKey,
            Name = fileItem.Name!
        };

        try
        {
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");
            await shareFileService.ShareDriveFile(null /* FileId has account */, fileId, fileItem.Name!);
        }
        catch (OperationCanceledException)
        {
        }
        catch (WebException)
        {
            // A WebException and a ServerUnavailableException both lead to the no-connection
            // dialog.
            await dialogs.ShowNoConnectionErrorAsync();
        }
        catch (ServerUnavailableException)
        {
            await dialogs.ShowNoConnectionErrorAsync();
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to share document:", ex);
            await dialogs.ShowGenericErrorAsync();
        }
    }

    private async void ZipAndEmailSharedLink(RecentSharedLinkViewModel fileItem)
    {
        var fileId = new FileId
        {
            Account = fileItem.Account,
            Key = fileItem.FileKey,
            Name = fileItem.Name!
        };

        try
        {
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");
            await shareFileService.ZipAndEmailSharedLink(fileId, fileItem.Name!);
        }
        catch (OperationCanceledException)
        {
        }
        catch (WebException)
        {
            await dialogs.ShowNoConnectionErrorAsync();
        }
        catch (ServerUnavailableException)
        {
            await dialogs.ShowNoConnectionErrorAsync();
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to share document:", ex);
            await dialogs.ShowGenericErrorAsync();
        }
    }

    /// <summary>
    /// The signed-in user is passed only for the user's own files; a file shared by another user is
    /// sent with a null user.
    /// </summary>
    private async void EmailDriveFile(RecentCloudFileViewModel fileItem)
    {
        User? user = null;
        if (!fileItem.IsSharedByOtherUser)
            user = msConnectService.User;

        try
        {
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");
            await shareFileService.ShareDriveFile(user, fileItem.DriveFile.FileId, fileItem.Name!);
        }
        catch (OperationCanceledException)
        {
        }
        catch (ServerUnavailableException)
        {
            await dialogs.ShowNoConnectionErrorAsync();
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to share document:", ex);
            await dialogs.ShowGenericErrorAsync();
        }
    }

    private async void ZipAndEmailDriveFile(RecentCloudFileViewModel fileItem)
    {
        User? user = null;
        if (!fileItem.IsSharedByOtherUser)
            user = msConnectService.User;

        try
        {
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");
            await shareFileService.ZipAndEmailDriveFile(user, fileItem.DriveFile.FileId, fileItem.Name!);
        }
        catch (OperationCanceledException)
        {
        }
        catch (ServerUnavailableException)
        {
            await dialogs.ShowNoConnectionErrorAsync();
        }
        catch (Exception ex)
        {
            logger.LogError("Failed to share document:", ex);
            await dialogs.ShowGenericErrorAsync();
        }
    }

    private bool CanShareDriveFile(RecentCloudFileViewModel? fileItem) => fileItem?.IsSharedByOtherUser == false;

    /// <summary>
    /// The dialog gets a file id built from the drive file's account and key, without a name. The
    /// bare catch covers only the dialog. The email methods are async void and handle their own
    /// failures.
    /// </summary>
    private async void ShareDriveFile(RecentCloudFileViewModel fileItem)
    {
        try
        {
            var fileId = new FileId
            {
                Account = fileItem.DriveFile.FileId.Account,
                Key = fileItem.DriveFile.FileId.Key
            };
            var answer = await dialogs.ShowShareDriveFileAsync(fileId);

            switch (answer)
            {
                case ShareFileAnswer.Email:
                    EmailDriveFile(fileItem);
                    break;
                case ShareFileAnswer.ZipAndEmail:
                    ZipAndEmailDriveFile(fileItem);
                    break;
            }
        }
        catch
        {
            await dialogs.ShowGenericErrorAsync();
        }
    }

    /// <summary>
    /// MemberNotNull lets the compiler treat service as set afterwards. A new service is made when
    /// none exists or when IsSame rejects the current account and token, and the Changed handler
    /// moves to it, so only one service is ever hooked.
    /// </summary>
    [MemberNotNull(nameof(service))]
    private void EnsureServiceCreated()
    {
        var user = msConnectService.User;
        if (service is null || !service.User.IsSame(user.Account, user.Token))
        {
            if (service != null)
                service.Changed -= OnStoreChanged;
            service = serviceFactory(user);
            service.Changed += OnStoreChanged;
        }
    }

    /// <summary>
    /// Calls the drive API with the user's account and token and the filter's category; the !
    /// operators assume a signed-in user.
    /// </summary>
    private Task<ChangedListPager<RecentFileResult>> FetchRecentFiles(User user, string? cursor, int size, long? lastUpdate, CancellationToken ct)
    {
        var listOptions = new ListOptions { Cursor = cursor, Size = size };

        return msConnectService.Api.Files.ListRecentsOpt(user.Account!, user.Token!, filter.Category, listOptions, lastUpdate, ct);
    }

    /// <summary>
    /// The filter's extensions are materialised into a list before the call.
    /// </summary>
    private Task<ChangedListPager<FavoriteFileResult>> FetchFavoriteFiles(User user, string? cursor, int size, long? lastUpdate, CancellationToken ct)
    {
        var options = new ListOptions { Cursor = cursor, Size = size };
        var extensions = filter.FileOpenExtensions.ToList();
        return msConnectService.Api.Files.ListFavorites(user.Account!, user.Token!, options, extensions, lastUpdate, ct);
    }

    /// <summary>
    /// A null or empty cursor marks the last page.
    /// </summary>
    private bool IsLastPageReached(string? cursor)
    {
        return string.IsNullOrEmpty(cursor);
    }

    /// <summary>
    /// Clears both collections, then reloads the four sources and refreshes once. The cloud
    /// sections may be null: the cloud Load overloads test for that with a pattern match and set
    /// the matching paging flag to false.
    /// </summary>
    private void LoadFromData(User user, RecentFilesData recentData)
    {
        favoriteIds.Clear();
        allItems.Clear();

        Load(recentData.LocalRecentFiles.Files);
        Load(recentData.LocalRecentFiles.SharedFiles);

        Load(user, recentData.CloudFavoriteFiles!);
        Load(user, recentData.CloudRecentFiles!);

        RefreshItems();

        // A signed-out user cannot page the server, so both flags drop even if the stored cloud
        // data held cursors.
        if (!user.IsLogged)
        {
            HasMoreCloudRecents = false;
            HasMoreCloudFavorites = false;
        }
    }

    /// <summary>
    /// Adds each stored recent drive file and sets paging from the stored cursor. The cursor is
    /// copied even when the Files list is null.
    /// </summary>
    private void Load(User user, CloudRecentFiles recentFiles)
    {
        if (recentFiles is { Files: not null })
        {
            foreach (var item in recentFiles.Files)
            {
                allItems.Add(item.ToRecentCloudFileViewModel(user.Account));
            }

            HasMoreCloudRecents = !IsLastPageReached(recentFiles.Cursor);
        }
        else
        {
            HasMoreCloudRecents = false;
        }
        nextRecentsCursor = recentFiles?.Cursor;
    }

    /// <summary>
    /// Like the recents overload, but each favourite's id is also recorded in favoriteIds.
    /// </summary>
    private void Load(User user, CloudFavoriteFiles favoriteFiles)
    {
        if (favoriteFiles is { Files: not null })
        {
            foreach (var item in favoriteFiles.Files)
            {
                var file = item.ToRecentCloudFileViewModel(user.Account);
                allItems.Add(file);
                favoriteIds.Add(file.DriveFile.FileId);
            }

            HasMoreCloudFavorites = !IsLastPageReached(favoriteFiles.Cursor);
        }
        else
        {
            HasMoreCloudFavorites = false;
        }

        nextFavoritesCursor = favoriteFiles?.Cursor;
    }

    /// <summary>The same drive file's entry in the other list: a recent entry's favourite one, or a favourite's recent one.</summary>
    private RecentCloudFileViewModel? Counterpart(RecentCloudFileViewModel fileItem) =>
        allItems.OfType<RecentCloudFileViewModel>()
            .FirstOrDefault(it => it.IsRecent != fileItem.IsRecent && string.Equals(it.DriveFile.FileId.Key, fileItem.DriveFile.FileId.Key));

    /// <summary>
    /// Adds the entry and its id together, so the All view hides the matching recent entry.
    /// </summary>
    private void AddFavoriteToAllCollections(RecentCloudFileViewModel favorite)
    {
        allItems.Add(favorite);
        favoriteIds.Add(favorite.DriveFile.FileId);
        RefreshItems();
    }

    /// <summary>
    /// Removes the entry and its id together, so the All view shows the matching recent entry
    /// again.
    /// </summary>
    private void RemoveFavoriteFromAllCollections(RecentCloudFileViewModel favorite)
    {
        allItems.Remove(favorite);
        favoriteIds.Remove(favorite.DriveFile.FileId);
        RefreshItems();
    }

    /// <summary>
    /// Keeps every item except a recent drive entry whose file is also a favourite. For example, if
    /// file K is both recent and pinned, the All view shows only its favourite entry.
    /// </summary>
    private IEnumerable<RecentFileViewModel> NotDuplicateItems()
    {
        return allItems.Where(item => item is not RecentCloudFileViewModel { IsRecent: true } recentCloudFileViewModel || !favoriteIds.Contains(recentCloudFileViewModel.DriveFile.FileId));
    }

    /// <summary>
    /// Takes local files and shared links, pinned or not, plus recent drive entries, keeping the 10
    /// with the latest Date. RefreshItems then re-sorts those ten with its comparer.
    /// </summary>
    private IEnumerable<RecentFileViewModel> TopTenRecents()
    {
        return allItems.Where(it => it is not RecentCloudFileViewModel cloudItem || cloudItem.IsRecent)
            .OrderByDescending(rf => rf.Date).Take(10);
    }

    /// <summary>
    /// Takes pinned local files and shared links plus favourite-list drive entries, keeping the 10
    /// with the latest Date.
    /// </summary>
    private IEnumerable<RecentFileViewModel> TopTenFavorites()
    {
        return allItems.Where(it => it is not RecentCloudFileViewModel cloudItem ? it.IsFavourite : !cloudItem.IsRecent)
            .OrderByDescending(rf => rf.Date).Take(10);
    }

    /// <summary>
    /// Selects items for the current view, sorts them with RecentFilesComparer, assigns each a
    /// group against one shared now value and sets this view model as owner, then patches Items and
    /// raises ItemsRefreshed.
    /// </summary>
    private void RefreshItems()
    {
        List<RecentFileViewModel> itemsToBeDisplayed = recentsType switch
        {
            RecentsType.Top10Recent => TopTenRecents().ToList(),
            RecentsType.Top10Favorite => TopTenFavorites().ToList(),
            _ => NotDuplicateItems().ToList()
        };

        itemsToBeDisplayed.Sort(recentFilesComparer);
        var now = dateTimeProvider.Now;

        foreach (var item in itemsToBeDisplayed)
        {
            item.Group = RecentFilesGrouping.GroupOf(item, now);
            item.Owner = this;
        }

        SyncItems(Items, itemsToBeDisplayed);
        ItemsRefreshed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Patches target in three passes: append missing items, remove extra items from the end
    /// backwards, then move items into place. For example, target [A,B,C] and desired [C,A]:
    /// nothing is added, B is removed to give [A,C], then C moves from index 1 to 0 to give [C,A].
    /// </summary>
    private static void SyncItems(
        ObservableCollection<RecentFileViewModel> target,
        IReadOnlyList<RecentFileViewModel> desired)
    {
        for (int index = 0; index < desired.Count; index++)
        {
            if (!target.Contains(desired[index]))
                target.Add(desired[index]);
        }

        for (int index = target.Count - 1; index >= 0; index--)
        {
            if (!desired.Contains(target[index]))
                target.RemoveAt(index);
        }

        for (int index = 0; index < desired.Count; index++)
        {
            // After the first two passes target holds the desired items. Each move only shifts
            // positions after the current index, so earlier slots stay settled.
            if (!ReferenceEquals(target[index], desired[index]))
                target.Move(target.IndexOf(desired[index]), index);
        }
    }

    /// <summary>
    /// Removes only from allItems; favoriteIds is left unchanged.
    /// </summary>
    private void RemoveRecentFromAllCollections(RecentFileViewModel item)
    {
        allItems.Remove(item);
        RefreshItems();
    }

    /// <summary>
    /// Adds a whole page of favourites and their ids, then refreshes once for the batch.
    /// </summary>
    private void AddFavoritesToAllCollections(IEnumerable<RecentCloudFileViewModel> items)
    {
        foreach (var item in items)
        {
            allItems.Add(item);
            favoriteIds.Add(item.DriveFile.FileId);
        }
        RefreshItems();
    }
}
