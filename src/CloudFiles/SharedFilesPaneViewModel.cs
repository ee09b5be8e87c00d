namespace QuareFen.Presentation.CloudFiles;

using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.MSConnect;
using QuareFen.MSConnect.EventArguments;
using MiraLor.Controls.FileMenuWindow.Home;
using QuareFen.Presentation.Activation;
using QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// What the "Shared with me" pane shows: a sign-in action while the account is signed
/// out, or the top files shared with the signed-in account.
/// </summary>
/// <remarks>
/// The state follows the connection service: initializing until it has finished
/// initializing, then signed in or signed out. The files are loaded only while the pane
/// is shown and the account is signed in.
/// </remarks>
public sealed partial class SharedFilesPaneViewModel : ObservableObject, IDisposable
{
    private readonly IMSConnectService msConnectService;
    private readonly IAccountSignIn accountSignIn;
    private readonly IDispatcher dispatcher;
    private readonly CloudBrowserViewModelFactory filesFactory;
    private readonly CloudFileKinds kinds;
    private readonly ILocalFileOpener fileOpener;

    private bool isShown;
    private bool disposed;

    /// <summary>Initializes a new instance of the <see cref="SharedFilesPaneViewModel"/> class.</summary>
    /// <param name="msConnectService">The service being watched.</param>
    /// <param name="accountSignIn">The sign-in the pane's one action runs.</param>
    /// <param name="dispatcher">Where the service's changes are marshalled.</param>
    /// <param name="filesFactory">Builds the list of shared files.</param>
    /// <param name="kinds">The kinds of files the list shows.</param>
    /// <param name="fileOpener">Opens the files the list shows.</param>
    public SharedFilesPaneViewModel(
        IMSConnectService msConnectService,
        IAccountSignIn accountSignIn,
        IDispatcher dispatcher,
        CloudBrowserViewModelFactory filesFactory,
        CloudFileKinds kinds,
        ILocalFileOpener fileOpener)
    {
        ArgumentNullException.ThrowIfNull(msConnectService);
        ArgumentNullException.ThrowIfNull(accountSignIn);
        ArgumentNullException.ThrowIfNull(dispatcher);
        ArgumentNullException.ThrowIfNull(filesFactory);
        ArgumentNullException.ThrowIfNull(kinds);
        ArgumentNullException.ThrowIfNull(fileOpener);

        this.msConnectService = msConnectService;
        this.accountSignIn = accountSignIn;
        this.dispatcher = dispatcher;
        this.filesFactory = filesFactory;
        this.kinds = kinds;
        this.fileOpener = fileOpener;

        msConnectService.InitFinished += this.OnInitFinished;
        msConnectService.UserInfoChanged += this.OnUserInfoChanged;

        // Read once here, because InitFinished may already have fired before the handlers were
        // attached.
        this.State = this.ReadState();
    }

    /// <summary>What the pane shows — initializing, signed out or signed in.</summary>
    [ObservableProperty]
    public partial TelreZoPaneState State
    {
        get;

        private set;
    }

    /// <summary>The top shared files — <see langword="null"/> until they are first listed while the state is <see cref="TelreZoPaneState.SignedIn"/>.</summary>
    [ObservableProperty]
    public partial Top10SharedWithMeFilesViewModel? Files { get; private set; }

    /// <summary>Whether the sign-in button can run — false on a platform without one.</summary>
    public bool CanSignIn => this.accountSignIn.CanSignIn;

    /// <summary>
    /// Marks the pane as shown and starts listing the files.
    /// </summary>
    public void Show()
    {
        if (this.disposed)
        {
            return;
        }

        this.isShown = true;
        this.ListFiles();
    }

    /// <summary>Stops listing until the pane is shown again.</summary>
    public void Hide() => this.isShown = false;

    /// <inheritdoc/>
    public void Dispose()
    {
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;

        this.msConnectService.InitFinished -= this.OnInitFinished;
        this.msConnectService.UserInfoChanged -= this.OnUserInfoChanged;
    }

    /// <summary>
    /// Signs the user in; the state follows when the service reports the change.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSignIn))]
    private System.Threading.Tasks.Task SignInAsync() => this.accountSignIn.SignInAsync();

    private void OnInitFinished(object? sender, EventArgs args) => this.RefreshOnDispatcher();

    private void OnUserInfoChanged(object? sender, UserInfoArgs args)
    {
        // Only a change of account or of signed-in state refreshes the pane; other user info
        // changes are ignored. Null users compare equal to each other here.
        if (args.OldUser?.Account == args.NewUser?.Account && args.OldUser?.IsLogged == args.NewUser?.IsLogged)
        {
            return;
        }

        this.RefreshOnDispatcher();
    }

    private void RefreshOnDispatcher()
    {
        // Events may arrive on another thread; State and Files are bound to the UI, so the refresh
        // runs on the dispatcher.
        this.dispatcher.InvokeAsync(this.Refresh);
    }

    private void Refresh()
    {
        // A refresh queued before Dispose can still run after it; this keeps it from touching the
        // pane.
        if (this.disposed)
        {
            return;
        }

        this.State = this.ReadState();

        // A hidden pane only updates its state; listing waits for the next Show.
        if (this.isShown)
        {
            this.ListFiles();
        }
    }

    private TelreZoPaneState ReadState()
    {
        if (!this.msConnectService.IsInitialized)
        {
            return TelreZoPaneState.Initializing;
        }

        // A null user counts as signed out.
        return this.msConnectService.User?.IsLogged == true
            ? TelreZoPaneState.SignedIn
            : TelreZoPaneState.SignedOut;
    }

    private void ListFiles()
    {
        // Listing is skipped while initializing or signed out, so Files stays null until the first
        // signed-in listing.
        if (this.State != TelreZoPaneState.SignedIn)
        {
            return;
        }

        (this.Files ??= this.filesFactory.CreateSharedFiles(this.kinds, this.fileOpener)).LoadCommand.Execute(null);
    }
}
