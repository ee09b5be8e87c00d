using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen.Presentation.Operations;
using MiraLor.Controls.FileMenuWindow.Home;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Presentation.CloudFiles;

public abstract partial class BrowserViewModelBase : CancelAndRestartOperationViewModel, IFileItemActions
{
    /// <summary>
    /// Kept private so every change goes through Insert, RemoveItem or ReplaceItem and the list
    /// stays in the order of AppliedSort.
    /// </summary>
    private readonly ObservableCollection<FileItem> items = [];
    private readonly ITelreZoWebsite website;

    protected BrowserViewModelBase(
        FolderCrumb root,
        ILocalFileOpener fileOpener,
        ITelreZoWebsite website,
        ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(root);
        ArgumentNullException.ThrowIfNull(fileOpener);
        ArgumentNullException.ThrowIfNull(website);
        ArgumentNullException.ThrowIfNull(logger);

        this.FileOpener = fileOpener;
        this.website = website;
        this.Logger = logger;
        // The root is the first crumb and is never removed, so crumbs[^1] and crumbs[0] always
        // exist.
        this.crumbs = [root];
        this.Items = new ReadOnlyObservableCollection<FileItem>(items);
        this.Crumbs = new ReadOnlyObservableCollection<FolderCrumb>(crumbs);
        this.Sort = CloudFilesSort.NameAscending;

        // IsEmpty and HasItems are computed from the collection, so bindings only refresh through
        // these notifications.
        items.CollectionChanged += (_, _) =>
        {
            this.OnPropertyChanged(nameof(IsEmpty));
            this.OnPropertyChanged(nameof(HasItems));
        };
        // Whether dates can sort may depend on the depth shown, so a change of level can change
        // the applied order too.
        crumbs.CollectionChanged += (_, _) =>
        {
            this.OnPropertyChanged(nameof(IsAtRoot));
            this.OnPropertyChanged(nameof(CanSortByDate));
            this.OnPropertyChanged(nameof(AppliedSort));
        };
    }

    /// <summary>levels from the root down to the folder being shown, never empty</summary>
    private readonly ObservableCollection<FolderCrumb> crumbs;

    /// <summary>the order the user picked for <see cref="Items"/>, see <see cref="AppliedSort"/></summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AppliedSort))]
    public partial CloudFilesSort Sort { get; protected set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsEmpty))]
    public partial bool HasLoaded { get; private set; }

    /// <summary>set only while the list fails to load, see <see cref="CloudFilesFailure"/></summary>
    [ObservableProperty]
    public partial CloudFilesFailure? Failure { get; private set; }

    /// <summary>set only while <see cref="OpenInBrowserAsync"/> fails to reach TelreZo's website</summary>
    [ObservableProperty]
    public partial CloudFilesFailure? WebsiteFailure { get; private set; }

    [ObservableProperty]
    public partial FileItem? SelectedItem { get; set; }

    /// <summary>the order <see cref="Items"/> is shown in - the user's choice, by name where dates cannot sort</summary>
    public CloudFilesSort AppliedSort =>
        CanSortByDate || Sort is not (CloudFilesSort.DateAscending or CloudFilesSort.DateDescending)
            ? Sort
            : CloudFilesSort.NameAscending;

    public bool IsAtRoot => crumbs.Count == 1;

    public bool IsEmpty => HasLoaded && items.Count == 0;

    /// <summary>something to open, move, rename, copy or delete</summary>
    public bool HasItems => items.Count > 0;

    public IAsyncRelayCommand<FileItem> ShareCommand { get; protected set; } = CannotRun();

    public IAsyncRelayCommand<FileItem> RenameCommand { get; protected set; } = CannotRun();

    public IAsyncRelayCommand<FileItem> DeleteCommand { get; protected set; } = CannotRun();

    public ReadOnlyObservableCollection<FileItem> Items { get; }

    /// <summary>the levels from the root down to what is shown</summary>
    public ReadOnlyObservableCollection<FolderCrumb> Crumbs { get; }

    /// <summary>whether the shown folder can be revealed in the operating system</summary>
    public virtual bool CanOpenInFileExplorer => false;

    /// <summary>whether the TelreZo website can be opened from the list</summary>
    public virtual bool CanOpenInBrowser => true;

    /// <summary>whether the shown items can be ordered by date</summary>
    public virtual bool CanSortByDate => true;

    protected ILocalFileOpener FileOpener { get; }

    protected ILogger Logger { get; }

    /// <summary>what the items are compared by</summary>
    protected virtual CloudFileOrder Order => CloudFileOrder.ByModified;

    /// <summary><see cref="AppliedSort"/> as a comparer, see <see cref="Insert"/></summary>
    private IComparer<FileItem> Comparer => this.Order.For(AppliedSort);

    protected abstract IAsyncEnumerable<IReadOnlyList<FileItem>> ListFolderAsync(FolderCrumb folder, CancellationToken cancellationToken);

    protected abstract void OpenFile(FileItem file, IEnumerable<FolderCrumb> folders);

    protected abstract FolderCrumb CrumbFor(FileItem folder);

    /// <summary>reveals the shown folder - a failure here is only logged</summary>
    protected virtual Task OpenInFileExplorerCoreAsync() => Task.CompletedTask;

    /// <summary>right before a load or a retry lists the shown folder</summary>
    protected virtual void OnLoading() { }

    /// <summary>goes back to the root, moving up one level at a time</summary>
    protected void ReturnToRoot()
    {
        while (crumbs.Count > 1)
        {
            crumbs.RemoveAt(crumbs.Count - 1);
        }
    }

    /// <summary>puts the replacement in the item's place, keeping it selected</summary>
    protected void ReplaceItem(FileItem item, FileItem replacement)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(replacement);

        // Read before the removal, since removing the item does not clear SelectedItem here but
        // the comparison must see the old state.
        bool wasSelected = SelectedItem == item;

        // An item no longer listed, for example after a reload, is not put back.
        if (!items.Remove(item))
        {
            return;
        }

        // Inserted by sort position rather than the old index, as a rename can move it elsewhere
        // in the order.
        Insert([replacement]);

        if (wasSelected)
        {
            SelectedItem = replacement;
        }
    }

    /// <summary>takes the item away</summary>
    protected void RemoveItem(FileItem item)
    {
        ArgumentNullException.ThrowIfNull(item);

        // Cleared first so the selection never points at an item that is gone from the list.
        if (SelectedItem == item)
        {
            SelectedItem = null;
        }

        items.Remove(item);
    }

    /// <summary>turns an error into what the user is shown - nothing for the ones they need not see</summary>
    private CloudFilesFailure? ToFailure(Exception exception, string doing)
    {
        switch (exception)
        {
            // Moving back to the root already answers an account change, so no message is shown.
            case CloudAccountChangedException:
                return null;
            // An undefined server code gives the user nothing to act on, so it stays hidden too.
            case OfficeSuite.MSConnect.Exceptions.ServerCodeErrorException { Code: OfficeSuite.MSConnect.Data.ApiErrorCode.Undefined }:
                return null;
            case OfficeSuite.MSConnect.Exceptions.ServerCodeErrorException { Code: var code }:
                return new CloudFilesFailure(CloudFailureKind.Server, code);
            case OfficeSuite.MSConnect.Exceptions.ServerUnavailableException:
                return new CloudFilesFailure(CloudFailureKind.NoConnection);
            default:
                Logger.LogError($"The TelreZo file list failed while {doing}.", exception);
                return new CloudFilesFailure(CloudFailureKind.Unexpected);
        }
    }

    /// <summary>lists the shown folder, falling back to the root when asked to and a deeper folder fails</summary>
    private async Task ListShownFolderAsync(bool fallBackToRoot)
    {
        this.OnLoading();

        // Read after OnLoading, which may have moved the list back to the root.
        FolderCrumb folder = crumbs[^1];

        // Starting an operation cancels the one before, so an older listing stops filling the
        // items.
        CancellationTokenSource? operation = BeginOperation();

        try
        {
            if (await ListAsync(folder, operation.Token))
            {
                return;
            }

            // a failure somewhere deeper is moved back to the root - but never when the list
            // was at the root already, or the load was cancelled meanwhile

            if (!fallBackToRoot || folder.IsRoot || operation.IsCancellationRequested)
            {
                return;
            }

            // Uses the same token, so a newer load still cancels the fallback listing.
            this.ReturnToRoot();
            await ListAsync(crumbs[0], operation.Token);
        }
        finally
        {
            EndOperation(operation);
        }
    }

    /// <summary>clears what is shown and lists the folder page by page - false when it failed or was cancelled</summary>
    private async Task<bool> ListAsync(FolderCrumb folder, CancellationToken cancellationToken)
    {
        // Everything is cleared before the first page, so a failure or cancellation leaves an
        // empty list with HasLoaded false.
        SelectedItem = null;
        items.Clear();
        HasLoaded = false;
        Failure = null;
        WebsiteFailure = null;

        try
        {
            await foreach (IReadOnlyList<FileItem> page in ListFolderAsync(folder, cancellationToken))
            {
                // Checked between pages so a page from a cancelled listing never mixes into the
                // newer one.
                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                Insert(page);
            }

            // A listing cancelled as its last page came in leaves HasLoaded to the newer one.
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            HasLoaded = true;
            return true;
        }
        catch (Exception) when (cancellationToken.IsCancellationRequested)
        {
            return false;
        }
        catch (Exception exception)
        {
            Failure = ToFailure(exception, "listing a folder");
            return false;
        }
    }

    /// <summary>put in order as it lands</summary>
    private void Insert(IReadOnlyList<FileItem> page)
    {
        // Read once per page so every item of the page is placed by the same order.
        var comparer = this.Comparer;

        foreach (FileItem item in page)
        {
            // Each item points back to this list for its actions.
            item.Owner = this;

            // goes in after the equal items already there, so equal items keep the order they came in

            int low = 0, high = items.Count;
            while (low < high)
            {
                int middle = low + (high - low) / 2;
                if (comparer.Compare(items[middle], item) <= 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle;
                }
            }

            items.Insert(low, item);
        }
    }

    /// <summary>the sharing, renaming and deleting commands until a listing sets its own - one that cannot run</summary>
    private static AsyncRelayCommand<FileItem> CannotRun() => new(_ => Task.CompletedTask, _ => false);

    /// <summary>moves the items into the new order, keeping the selection</summary>
    partial void OnSortChanged(CloudFilesSort value)
    {
        FileItem? selected = SelectedItem;
        // OrderBy is a stable sort, so equal items keep their order, as with Insert.
        FileItem[] sorted = items.OrderBy(item => item, Comparer).ToArray();

        // Moves instead of a clear and re-add, so the view keeps its items and the selection
        // survives; each pass fixes position index.
        for (int index = 0; index < sorted.Length; index++)
        {
            int current = items.IndexOf(sorted[index]);
            if (current != index)
            {
                items.Move(current, index);
            }
        }

        // Set again in case a move made the view drop its selection.
        SelectedItem = selected;
    }

    /// <summary>
    /// Concurrent runs are allowed because each new listing cancels the one before rather than
    /// waiting for it.
    /// </summary>
    [RelayCommand(AllowConcurrentExecutions = true)]
    private async Task LoadAsync()
    {
        await ListShownFolderAsync(true);
    }

    /// <summary>opens the folder of the item, or asks the listing what to do with a file that is picked</summary>
    [RelayCommand(AllowConcurrentExecutions = true)]
    private async Task OpenItemAsync(FileItem? item)
    {
        // An item from a listing no longer shown is ignored.
        if (item is null || !items.Contains(item))
        {
            return;
        }

        if (!item.IsFolder)
        {
            // The root crumb is skipped, so the file's folders are only the levels below it.
            this.OpenFile(item, crumbs.Skip(1));
            return;
        }

        FolderCrumb deeper = this.CrumbFor(item);
        // The crumb is added before listing, so a failure leaves the user inside the folder with
        // Retry available.
        crumbs.Add(deeper);

        CancellationTokenSource? operation = BeginOperation();

        try
        {
            await ListAsync(deeper, operation.Token);
        }
        finally
        {
            EndOperation(operation);
        }
    }

    /// <summary>goes back to the level picked</summary>
    [RelayCommand(AllowConcurrentExecutions = true)]
    private async Task NavigateAsync(FolderCrumb? crumb)
    {
        if (crumb is null)
        {
            return;
        }

        int level = crumbs.IndexOf(crumb);
        if (level < 0)
        {
            return;
        }

        // Dropping levels from the end keeps the picked crumb as the last one; picking the shown
        // level just lists it again.
        while (crumbs.Count > level + 1)
        {
            crumbs.RemoveAt(crumbs.Count - 1);
        }

        CancellationTokenSource? operation = BeginOperation();

        try
        {
            await ListAsync(crumb, operation.Token);
        }
        finally
        {
            EndOperation(operation);
        }
    }

    [RelayCommand]
    private void SortByName() => Sort = AppliedSort == CloudFilesSort.NameAscending ? CloudFilesSort.NameDescending : CloudFilesSort.NameAscending;

    [RelayCommand]
    private void SortByDate() => Sort = AppliedSort == CloudFilesSort.DateAscending ? CloudFilesSort.DateDescending : CloudFilesSort.DateAscending;

    [RelayCommand]
    private async Task OpenInBrowserAsync()
    {
        WebsiteFailure = null;

        try
        {
            // Not tied to the list's operations, so a reload never cancels opening the website.
            await website.OpenAsync(CancellationToken.None);
        }
        catch (Exception exception)
        {
            WebsiteFailure = ToFailure(exception, "opening the website");
        }
    }

    /// <summary>reveals the shown folder in the operating system</summary>
    [RelayCommand(CanExecute = nameof(CanOpenInFileExplorer))]
    private async Task OpenInFileExplorerAsync()
    {
        try
        {
            // waited for, so the command runs until the folder has been revealed - the
            // failure is only logged

            await OpenInFileExplorerCoreAsync();
        }
        catch (Exception exception)
        {
            Logger.LogError("The TelreZo file list failed to open its folder in File Explorer.", exception);
        }
    }

    [RelayCommand]
    private async Task RetryAsync()
    {
        // A retry stays at the shown folder and never falls back to the root, so the user sees the
        // failure again if it persists.
        await ListShownFolderAsync(false);
    }
}
