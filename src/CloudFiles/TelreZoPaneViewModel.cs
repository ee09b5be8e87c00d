using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.MSConnect;
using QuareFen.MSConnect.EventArguments;
using QuareFen.MSConnect.Login;
using QuareFen.Presentation.Activation;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.Cloud;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>The TelreZo panel.</summary>
/// <remarks>
/// Lists My files (local sync folder or web) and Shared with me for the signed-in account,
/// and follows sign-in changes raised by the MSConnect service.
/// </remarks>
public sealed partial class TelreZoPaneViewModel : ObservableObject, IDisposable
    {
        private readonly IMSConnectService msConnectService;
        private readonly IAccountSignIn accountSignIn;
        private readonly IDispatcher dispatcher;
        private readonly CloudBrowserViewModelFactory filesFactory;
        private readonly CloudFileKinds kinds;
        private readonly ILocalFileOpener fileOpener;
        private readonly CloudFileDialogs fileDialogs;
        private readonly ITelreZoIntegration telreZo;
        private readonly ILogger logger;

        // what the lists are showing for, to load them only when they change
        private string myFilesListedFor;
        /// <summary>
        /// Null means nothing is listed yet, so the next listing loads.
        /// </summary>
        private string sharedWithMeListedFor;

        // so that only the last of several listings, asked right after one another, goes on
        private int myFilesListingNumber;

        private bool isShown;
        private bool offeringSetup;
        private bool disposed;

        // ends whatever loading a closing abandons
        private readonly CancellationTokenSource lifetime = new();

        public TelreZoPaneViewModel(
            IMSConnectService msConnectService,
            IAccountSignIn accountSignIn,
            IDispatcher dispatcher,
            CloudBrowserViewModelFactory filesFactory,
            CloudFileKinds kinds,
            ILocalFileOpener fileOpener,
            CloudFileDialogs fileDialogs,
            ITelreZoIntegration telreZo,
            TelreZoCardsViewModel cards,
            ILogger logger)
        {
            ArgumentNullException.ThrowIfNull(msConnectService);
            ArgumentNullException.ThrowIfNull(accountSignIn);
            ArgumentNullException.ThrowIfNull(dispatcher);
            ArgumentNullException.ThrowIfNull(filesFactory);
            ArgumentNullException.ThrowIfNull(kinds);
            ArgumentNullException.ThrowIfNull(fileOpener);
            ArgumentNullException.ThrowIfNull(fileDialogs);
            ArgumentNullException.ThrowIfNull(telreZo);
            ArgumentNullException.ThrowIfNull(cards);
            ArgumentNullException.ThrowIfNull(logger);

            this.msConnectService = msConnectService;
            this.accountSignIn = accountSignIn;
            this.dispatcher = dispatcher;
            this.filesFactory = filesFactory;
            this.kinds = kinds;
            this.fileOpener = fileOpener;
            this.fileDialogs = fileDialogs;
            this.telreZo = telreZo;
            this.Cards = cards;
            this.logger = logger;

            // These events may come from other threads; the handlers move the work onto the
            // dispatcher. Dispose unsubscribes them.
            this.msConnectService.InitFinished += this.OnInitFinished;
            this.msConnectService.UserInfoChanged += this.OnUserInfoChanged;

            this.State = this.ReadState();
        }

        /// <summary>What the panel is showing.</summary>
        [ObservableProperty]
        public partial TelreZoPaneState State { get; private set; }

        /// <summary>What My files or Shared with me is showing.</summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsMyFilesSelected))]
        [NotifyPropertyChangedFor(nameof(IsSharedWithMeSelected))]
        public partial CloudFilesScope SelectedScope { get; private set; }

        /// <summary>My files, once loaded: the local sync folder, when the TelreZo app syncs the account; the web list, otherwise.</summary>
        [ObservableProperty]
        public partial BrowserViewModelBase MyFiles { get; private set; }

        /// <summary>Shared with me, once loaded.</summary>
        [ObservableProperty]
        public partial OpenSharedWithMeViewModel SharedWithMe { get; private set; }

        public bool IsMyFilesSelected => this.SelectedScope == CloudFilesScope.MyFiles;

        public bool IsSharedWithMeSelected => this.SelectedScope == CloudFilesScope.SharedWithMe;

        public bool CanSignIn => this.accountSignIn.CanSignIn;

        public TelreZoCardsViewModel Cards { get; }

        /// <summary>The panel was shown; list what is selected, when signed in.</summary>
        public void Show()
        {
            if (this.disposed)
            {
                return;
            }

            this.isShown = true;

            // so as to hide downloading the app, once it is installed
            this.Cards.RefreshDownloadCard();

            this.ListSelected();
        }

        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;

            this.msConnectService.InitFinished -= this.OnInitFinished;
            this.msConnectService.UserInfoChanged -= this.OnUserInfoChanged;

            // Cancelled before being disposed, so a pending profile query ends; FindSyncRootAsync
            // then returns null without logging.
            this.lifetime.Cancel();
            this.lifetime.Dispose();
        }

        [RelayCommand]
        private void ShowMyFiles()
        {
            this.Select(CloudFilesScope.MyFiles);
        }

        [RelayCommand]
        private void ShowSharedWithMe()
        {
            this.Select(CloudFilesScope.SharedWithMe);
        }

        [RelayCommand(CanExecute = nameof(CanSignIn))]
        private async Task SignInAsync()
        {
            // Kept true through the sign-in and the offer, so that a listing run by the sign-in
            // does not show the setup card under the tip.
            this.offeringSetup = true;

            try
            {
                await this.accountSignIn.SignInAsync();
                await this.OfferSetupAsync();
            }
            finally
            {
                this.offeringSetup = false;
            }
        }

        private async Task OfferSetupAsync()
        {
            var account = this.SignedInAccount();

            if (this.disposed || string.IsNullOrEmpty(account))
            {
                return;
            }

            // The account is read again after this await, since the user may have signed out or
            // switched in the meantime.
            var syncRoot = await this.FindSyncRootAsync(account);

            // only once it is confirmed this account is not the one the TelreZo app syncs, and still the one signed in
            if (!this.disposed && syncRoot is null && this.SignedInAccount() == account)
            {
                await this.Cards.OfferSetupAsync();
            }
        }

        private string SignedInAccount()
        {
            var user = this.msConnectService.User;

            // Null when signed out, so callers treat signed out like no account.
            return user is not null && user.IsLogged ? user.Account : null;
        }

        private void Select(CloudFilesScope scope)
        {
            // Choosing the scope already shown does nothing, so repeated clicks do not reload.
            if (this.disposed || scope == this.SelectedScope)
            {
                return;
            }

            this.SelectedScope = scope;

            if (this.isShown)
            {
                this.ListSelected();
            }
        }

        private void OnInitFinished(object sender, EventArgs args)
        {
            this.RefreshOnDispatcher();
        }

        private void OnUserInfoChanged(object sender, UserInfoArgs args)
        {
            // only when the account or the sign-in state changes
            if (args.OldUser?.Account == args.NewUser?.Account &&
                args.OldUser?.IsLogged == args.NewUser?.IsLogged)
            {
                return;
            }

            this.RefreshOnDispatcher();
        }

        private void RefreshOnDispatcher()
        {
            // it turns the MSConnect changes into whatever is bound to this panel
            this.dispatcher.InvokeAsync(this.Refresh);
        }

        private void Refresh()
        {
            if (this.disposed)
            {
                return;
            }

            this.State = this.ReadState();

            // so that, on signing in with an account already the one the app syncs, it does not still show
            this.Cards.HideSetupCard();

            // so that signing in, and back in with another account, lists again
            if (this.State != TelreZoPaneState.SignedIn)
            {
                this.myFilesListedFor = null;
                this.sharedWithMeListedFor = null;
            }

            if (this.isShown)
            {
                this.ListSelected();
            }
        }

        private TelreZoPaneState ReadState()
        {
            if (!this.msConnectService.IsInitialized)
            {
                return TelreZoPaneState.Initializing;
            }

            return this.msConnectService.User?.IsLogged == true
                ? TelreZoPaneState.SignedIn
                : TelreZoPaneState.SignedOut;
        }

        private void ListSelected()
        {
            if (this.State != TelreZoPaneState.SignedIn)
            {
                return;
            }

            var account = this.msConnectService.User?.Account;

            if (this.SelectedScope == CloudFilesScope.MyFiles)
            {
                // Fire and forget; ListMyFilesAsync drops its own result when a later call or
                // account change overtakes it.
                this.ListMyFilesAsync(account).Forget(this.logger);
            }
            else
            {
                // Created once and kept for later accounts; only loading is repeated.
                this.SharedWithMe ??= this.filesFactory.CreateSharedWithMe(this.kinds, this.fileOpener);

                if (this.sharedWithMeListedFor != account)
                {
                    this.sharedWithMeListedFor = account;

                    this.SharedWithMe.LoadCommand.Execute(null);
                }
            }
        }

        private async Task ListMyFilesAsync(string account)
        {
            // Each call takes a new number; after the await, only the latest one goes on.
            var listingNumber = ++this.myFilesListingNumber;

            // local first, so as not to wait further for the web one
            var syncRoot = await this.FindSyncRootAsync(account);

            // Besides being the latest, the result must still be for the signed-in account, or a
            // slow answer would list another account's folder.
            if (this.disposed ||
                listingNumber != this.myFilesListingNumber ||
                this.State != TelreZoPaneState.SignedIn ||
                this.msConnectService.User?.Account != account)
            {
                return;
            }

            this.Cards.RefreshDownloadCard();

            // so as to offer to set it up, when this account is not the one the app syncs
            if (!this.offeringSetup)
            {
                this.Cards.RefreshSetupCard(accountSynced: syncRoot is not null);
            }

            if (syncRoot is not null)
            {
                // the local one, unless one for this folder already stands there
                if (this.MyFiles is not OpenLocalMyFilesViewModel local ||
                    !string.Equals(local.SyncRoot, syncRoot, StringComparison.OrdinalIgnoreCase))
                {
                    this.Replace(this.filesFactory.CreateLocal(syncRoot, this.kinds, this.fileOpener, this.fileDialogs));
                }

                // Local files always reload, since the folder may have changed on disk; the web
                // list loads once per account.
                this.MyFiles.LoadCommand.Execute(null);
                return;
            }

            // the web one, unless it already stands there
            if (this.MyFiles is not OpenCloudMyFilesViewModel)
            {
                this.Replace(this.filesFactory.CreateMyFiles(this.kinds, this.fileOpener, this.fileDialogs));
            }

            // This keeps returning to My files from reloading the web list for the same account.
            if (this.myFilesListedFor != account)
            {
                this.myFilesListedFor = account;

                this.MyFiles.LoadCommand.Execute(null);
            }
        }

        private void Replace(BrowserViewModelBase myFiles)
        {
            this.MyFiles = myFiles;

            // so that whatever stands here for this account is listed
            this.myFilesListedFor = null;
        }

        /// <summary>The folder the TelreZo app syncs for the account, or none, when the app is not installed, does not sync the account, or could not be asked.</summary>
        private async Task<string> FindSyncRootAsync(string account)
        {
            // Signed out or no account: nothing is synced.
            if (string.IsNullOrEmpty(account))
            {
                return null;
            }

            try
            {
                var result = await this.telreZo.TryGetTelreZoProfile(this.lifetime.Token);

                if (result != null && result.IsSuccess)
                {
                    var profile = result.Response;

                    // The account must match exactly, case included; another account's folder is
                    // never used.
                    if (profile != null && !string.IsNullOrEmpty(profile.SyncRoot) && string.Equals(profile.Account, account, StringComparison.Ordinal))
                    {
                        return profile.SyncRoot;
                    }
                }

                return null;
            }
            catch (Exception exc)
            {
                // A failure after disposal is the expected cancellation, so it is not logged.
                if (!this.disposed)
                {
                    this.logger.LogError("The TelreZo pane could not ask the TelreZo app for the folder it syncs.", exc);
                }

                return null;
            }
        }
    }
