using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.Clipboard;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.MSConnect;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Windows;
using OfficeSuite.MSConnect.Contracts;
using OfficeSuite.MSConnect.Data;

namespace QuareFen.Presentation.Sharing;

/// <summary>
/// The view model of the share dialog: it shows who a file or a folder is shared with,
/// lets the caller decide who that is and gets the link it came to.
/// </summary>
public partial class ShareFileViewModel : ObservableObject, IDialogViewModel
{
    /// <summary>
    /// How long the "Copied" feedback of the copy button stays on the screen.
    /// </summary>
    static readonly TimeSpan CopiedFeedbackDuration = TimeSpan.FromSeconds(1);

    /// <summary>
    /// The access a new link starts with when the user first asks for one.
    /// </summary>
    const ShareAccess DefaultAccess = ShareAccess.WhenAuthenticated;

    /// <summary>
    /// How many times the clipboard is asked again when it refused to copy a link.
    /// </summary>
    /// <remarks>
    /// A clipboard is a resource OfficeSuite shares with other programs — one of them can be holding it for a
    /// moment when we reach for it, and a second take clears that up.
    /// It's bounded so that a clipboard that won't give in still gets an answer instead of a copy that hangs
    /// the dialog.
    /// </remarks>
    const int ClipboardRetries = 3;

    /// <summary>
    /// How long to wait between clipboard attempts.
    /// </summary>
    static readonly TimeSpan ClipboardRetryDelay = TimeSpan.FromMilliseconds(200);

    protected readonly IMSConnectService msConnectService;

    protected readonly ILogger logger;

    protected readonly INotice<GenericError> genericError;

    readonly IDataShareService dataShareService;

    readonly IClipboard clipboard;

    readonly TimeProvider timeProvider;

    FileId? driveFile;

    Func<Task>? retry;

    int copies;

    /// <summary>
    /// Initializes the view model with the item the dialog was opened for.
    /// </summary>
    public ShareFileViewModel(ShareCloudItemRequest request, IMSConnectService msConnectService, IDataShareService dataShareService, IClipboard clipboard, INotice<GenericError> genericError, TimeProvider timeProvider, ILogger logger)
        : this(msConnectService, dataShareService, clipboard, genericError, timeProvider, logger)
    {
        ArgumentNullException.ThrowIfNull(request);

        driveFile = request.DriveFileId;
        Name = request.Name;
        IsFolder = request.IsFolder;
    }

    /// <summary>
    /// Gets the name of the file or folder being shared.
    /// </summary>
    public string Name { get; private set; } = string.Empty;

    /// <summary>
    /// Initializes the view model without saying which file is being shared — for the account page, which
    /// brings its own item up to date first and calls <see cref="LoadSharedData"/>.
    /// </summary>
    protected ShareFileViewModel(IMSConnectService msConnectService, IDataShareService dataShareService, IClipboard clipboard, INotice<GenericError> genericError, TimeProvider timeProvider, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(msConnectService);
        ArgumentNullException.ThrowIfNull(dataShareService);
        ArgumentNullException.ThrowIfNull(clipboard);
        ArgumentNullException.ThrowIfNull(genericError);
        ArgumentNullException.ThrowIfNull(timeProvider);
        ArgumentNullException.ThrowIfNull(logger);

        this.msConnectService = msConnectService;
        this.dataShareService = dataShareService;
        this.clipboard = clipboard;
        this.genericError = genericError;
        this.timeProvider = timeProvider;
        this.logger = logger;

        AccessTypes =
        [
            new ShareAccessChoice(ShareAccess.AnyoneWithLink),
            new ShareAccessChoice(ShareAccess.WhenAuthenticated)
        ];
    }

    /// <summary>
    /// Gets a value indicating whether the dialog is about a folder and not a file.
    /// </summary>
    public bool IsFolder { get; }

    /// <summary>
    /// Gets the options of who the shareable link lets in.
    /// </summary>
    public IReadOnlyList<ShareAccessChoice> AccessTypes { get; }

    /// <summary>
    /// Gets the one of <see cref="AccessTypes"/> the link is set to, or <see cref="ShareAccess.None"/>
    /// when the file isn't shared at all.
    /// </summary>
    public ShareAccess SelectedAccess { get; private set; }

    /// <summary>
    /// Gets or sets the index into <see cref="AccessTypes"/> the caller picks — for a combo box that can only
    /// talk in indices.
    /// </summary>
    /// <remarks>
    /// Setting it is asking for that access, so a share that has not been worked out yet has to be settled
    /// first.
    /// </remarks>
    public int SelectedAccessIndex {
        // SelectedAccess is None when the item isn't shared, and None is not in AccessTypes, so
        // this gives -1, which leaves the combo box with no selection.
        get { return IndexOf(SelectedAccess); }
        set
        {
            // Out-of-range indices (such as -1 from a cleared combo box) and re-picking the
            // current access are ignored, so a binding echo doesn't send a request.
            if (value >= 0 && value < AccessTypes.Count && AccessTypes[value].Access != SelectedAccess)
            {
                // A setter cannot await, so the change runs unobserved. ChangeAccessAsync catches
                // its own errors, and anything else ends up in the log.
                ChangeAccessAsync(AccessTypes[value].Access).Forget(logger);
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether the file has a link — and if so <see cref="Link"/> is what it has.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CopyLinkToClipboardCommand))]
    [NotifyCanExecuteChangedFor(nameof(SendEmailCommand))]
    public partial bool IsShared { get; private set; }

    /// <summary>
    /// Gets the link the file is shared through — empty when it isn't shared.
    /// </summary>
    [ObservableProperty]
    public partial string Link { get; private set; } = string.Empty;

    /// <summary>
    /// Gets a value indicating whether the cloud is being asked about a change the caller just made.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CopyLinkToClipboardCommand))]
    [NotifyCanExecuteChangedFor(nameof(SendEmailCommand))]
    [NotifyCanExecuteChangedFor(nameof(RetryCommand))]
    public partial bool IsChangingAccess { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the cloud is still being asked who may reach the link — the dialog
    /// waits like this before it claims to know the file has, or doesn't have, one.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CopyLinkToClipboardCommand))]
    [NotifyCanExecuteChangedFor(nameof(SendEmailCommand))]
    [NotifyCanExecuteChangedFor(nameof(RetryCommand))]
    public partial bool IsLoadingShareState { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the last change — or the share state — could not be worked out.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CopyLinkToClipboardCommand))]
    [NotifyCanExecuteChangedFor(nameof(SendEmailCommand))]
    public partial bool HasError { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the shareable link has just been copied to the clipboard — it goes
    /// back to <see langword="false"/> by itself after <see cref="CopiedFeedbackDuration"/>.
    /// </summary>
    [ObservableProperty]
    public partial bool ShareableLinkCopiedToClipboard { get; private set; }

    /// <summary>
    /// Works out the share state of <see cref="driveFile"/> and shows it — what opening the dialog does when
    /// it isn't called for a file the page has already looked up.
    /// </summary>
    public virtual Task OpenAsync()
    {
        // Null when the dialog was built without a request; then the page supplies the data
        // through LoadSharedData.
        var file = driveFile;
        return file is null
            ? Task.CompletedTask
            : LoadSharedDataAsync(file);
    }

    /// <summary>
    /// Puts a file's share state on the screen from a place that already has it — the account page, which
    /// keeps every item up to date and wants the dialog to show that instead of asking the cloud first.
    /// </summary>
    protected void LoadSharedData(FileId file, string name, string? link, ShareAccess access)
    {
        ArgumentNullException.ThrowIfNull(file);
        ArgumentNullException.ThrowIfNull(name);

        driveFile = file;
        Name = name;
        // Data supplied directly replaces any failed load, so a pending retry would only overwrite
        // it.
        retry = null;
        HasError = false;

        // A blank link means not shared whatever access was passed: the selection is forced to
        // None so it can't show an access level for a link that isn't there.
        if (string.IsNullOrWhiteSpace(link))
        {
            Link = string.Empty;
            IsShared = false;
            SetSelectedAccess(ShareAccess.None);
        }
        else
        {
            Link = link;
            IsShared = true;
            SetSelectedAccess(access);
        }
    }

    /// <summary>
    /// Asks the cloud for the file's share state and puts it on the screen — what opening the dialog
    /// does when it doesn't have it yet.
    /// </summary>
    protected async Task LoadSharedDataAsync(FileId file)
    {
        ArgumentNullException.ThrowIfNull(file);

        IsLoadingShareState = true;
        HasError = false;
        retry = null;

        try
        {
            var user = msConnectService.User;
            var details = await msConnectService.Api.FileDetails(user.Account, user.Token, file.Account, file.Key);
            // A missing name keeps the one the dialog was opened with. The access string is mapped
            // here so the rest of the class only sees ShareAccess.
            LoadSharedData(file, details.Name ?? Name, details.ShareInformation?.PublicShareLink, ShareAccessFactory.FromMSConnectString(details.PublicAccess));
        }
        catch (Exception exception)
        {
            HasError = true;
            // The retry reloads the same file even if driveFile changes later.
            retry = () => LoadSharedDataAsync(file);

            logger.LogError("The share dialog failed to read the file's share state.", exception);
        }
        finally
        {
            // Cleared in every outcome; otherwise CanUseLink and CanRetry would stay false and the
            // dialog would be stuck.
            IsLoadingShareState = false;
        }
    }

    /// <summary>
    /// Called once the link has been shared successfully.
    /// </summary>
    protected virtual void OnLinkSent()
    {
    }

    [RelayCommand]
    Task GetShareableLink() => ChangeAccessAsync(DefaultAccess);

    [RelayCommand]
    Task StopSharing() => ChangeAccessAsync(ShareAccess.None);

    [RelayCommand]
    Task ChangeAccess(ShareAccess access) => ChangeAccessAsync(access);

    [RelayCommand(CanExecute = nameof(CanRetry))]
    Task Retry() => retry?.Invoke() ?? Task.CompletedTask;

    bool CanRetry() => !IsChangingAccess && !IsLoadingShareState;

    [RelayCommand(CanExecute = nameof(CanUseLink))]
    async Task CopyLinkToClipboard()
    {
        var link = Link;
        if (link.Length == 0)
        {
            // Nothing to copy — the buttons are off in that case, so this is only for safety.
            return;
        }

        // ConfigureAwait(true) keeps the continuation on the UI thread, because the bound
        // properties set afterwards must change there.
        var outcome = await clipboard.WriteAsync(ClipboardContent.ForText(link)).ConfigureAwait(true);

        // At most one first attempt plus ClipboardRetries more, so 4 writes and 3 waits of 200 ms
        // (600 ms in all) before giving up.
        for (var attempt = 0; attempt < ClipboardRetries && outcome != ClipboardOutcome.Ok; attempt++)
        {
            // The delay goes through timeProvider so that tests can advance time without waiting
            // for real.
            await Task.Delay(ClipboardRetryDelay, timeProvider).ConfigureAwait(true);

            outcome = await clipboard.WriteAsync(ClipboardContent.ForText(link)).ConfigureAwait(true);
        }

        if (outcome == ClipboardOutcome.Ok)
        {
            // The link is where the user expects it — the "Copied" feedback of the button is all there is to say.
            ShowCopiedAsync().Forget(logger);
            return;
        }

        logger.LogWarn($"The share dialog could not copy the link to the clipboard ({outcome}).");

        // After every attempt has failed the user gets the generic error; the outcome itself only
        // goes to the log.
        await genericError.ShowAsync(new GenericError()).ConfigureAwait(true);
    }

    [RelayCommand(CanExecute = nameof(CanUseLink))]
    async Task SendEmail()
    {
        var link = Link;
        if (link.Length == 0)
        {
            return;
        }

        try
        {
            // new Uri throws on a malformed link, and that lands in the catch below like any
            // sharing failure.
            await dataShareService.ShareUriAsync(new Uri(link), Name).ConfigureAwait(true);
        }
        catch (Exception exception)
        {
            logger.LogError("The share dialog failed to send the link.", exception);

            await genericError.ShowAsync(new GenericError()).ConfigureAwait(true);
            return;
        }

        // Only reached after the share succeeded; a failure returns above after showing the error.
        OnLinkSent();
    }

    bool CanUseLink() => IsShared && !IsChangingAccess && !IsLoadingShareState && !HasError;

    async Task ChangeAccessAsync(ShareAccess access)
    {
        // Only one request to the cloud at a time: while a change or a load is running, further
        // picks are dropped rather than queued. Without a file (the protected constructor before
        // LoadSharedData) there is nothing to change.
        if (IsChangingAccess || IsLoadingShareState || driveFile is not { } file)
        {
            return;
        }

        // Show the pick before the cloud answers, so the dialog reacts like the user's decision and not like
        // the network's pace.
        SetSelectedAccess(access);

        // The flags are raised only after the guard, so a dropped request never disables the
        // buttons.
        IsChangingAccess = true;
        HasError = false;
        retry = null;

        try
        {
            var user = msConnectService.User;
            var link = await msConnectService.Api.SharePubliclyWithAccess(user.Account, user.Token, file, access);

            if (access == ShareAccess.None)
            {
                IsShared = false;
                Link = string.Empty;
            }
            else
            {
                // A null link from the cloud still marks the item as shared. The copy and send
                // commands stay enabled, but both return early on an empty Link.
                Link = link ?? string.Empty;
                IsShared = true;
            }
        }
        catch (Exception exception)
        {
            HasError = true;
            // The retry replays the same access the user asked for. It is cleared again at the
            // start of any new load or change, so a later Retry never repeats an older request.
            retry = () => ChangeAccessAsync(access);

            logger.LogError("The share dialog failed to change whom the link lets in.", exception);
        }
        finally
        {
            // Same as for the load: the commands become usable again whether the change succeeded
            // or failed.
            IsChangingAccess = false;
        }
    }

    async Task ShowCopiedAsync()
    {
        // Each copy takes a ticket, and only the newest one may clear the feedback. For example, a
        // copy at 0 s and another at 0.5 s: the first wakes at 1 s, sees copies = 2 and not 1, so
        // "Copied" stays until 1.5 s.
        var copy = ++copies;

        ShareableLinkCopiedToClipboard = true;

        await Task.Delay(CopiedFeedbackDuration, timeProvider).ConfigureAwait(true);

        // Another copy meanwhile starts its own feedback, which must not be cut short by this one.
        if (copy == copies)
        {
            ShareableLinkCopiedToClipboard = false;
        }
    }

    void SetSelectedAccess(ShareAccess access)
    {
        // Skipping an unchanged value avoids raising SelectedAccessIndex again, which would make
        // the combo box write the index back.
        if (SelectedAccess == access)
        {
            return;
        }

        SelectedAccess = access;
        // SelectedAccessIndex is derived from SelectedAccess, so both have to be announced for
        // bindings to update.
        OnPropertyChanged(nameof(SelectedAccess));
        OnPropertyChanged(nameof(SelectedAccessIndex));
    }

    int IndexOf(ShareAccess access)
    {
        for (var i = 0; i < AccessTypes.Count; i++)
        {
            if (AccessTypes[i].Access == access)
            {
                return i;
            }
        }

        return -1;
    }
}
