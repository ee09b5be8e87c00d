/*
 * Builds the cloud pane's view models for tests. They run over an in-memory drive with two
 * accounts, a fake clock and a fresh temporary folder, and that folder holds every log, recovery,
 * crash, recent-file, settings and outbox path. The constructor wires the parts in dependency
 * order. It also writes a shell script that appends its first argument to opened.txt, and both the
 * browser launcher and the folder opener run it, so Opened can read back what was opened. Dialogs
 * reach PresentAsync, which records the view model, lets User act, then closes the host if it is
 * still open. Notices and questions are recorded in Shown the same way, and every question is
 * answered with DeleteAnswer.
 */
using Microsoft.Extensions.Time.Testing;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.FileSystemIO;
using MiraLor.OfficeSuiteUrl;
using OfficeSuite.MSConnect.FileTransfer;
using QuareFen.Clipboard;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.DockHost.Presentation;
using QuareFen.MSConnect;
using QuareFen.Presentation.CloudFiles;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Presentation.Sharing;
using QuareFen.RecentFiles;
using QuareFen.Stubs;
using QuareFen.Telemetry;
using QuareFen.Windows.FileSystemInteractions;
using static QuareFen.Presentation.Tests.Dialogs.DialogComposition;

namespace QuareFen.Presentation.Tests.CloudFiles;

/// <summary>
/// The cloud pane's parts composed as the program composes them, over the in-memory drive, the
/// stand-in sync app and editors, and a temporary folder. The dialogs run through a DialogService
/// whose presenter hands each view model to <see cref="User"/>; the questions and notices are the
/// caller's, kept in <see cref="Shown"/>. Pages and folders open through a small recording command.
/// </summary>
sealed class CloudHost : IDisposable, IDialogPresenter, INotice<object>, IQuestion<object, OkCancel>
{
    /// <summary>
    /// Ann and Bob are the account ids added to the drive in the constructor; SignIn starts as Ann
    /// and SyncRoot's profile is Ann's.
    /// </summary>
    public const string Ann = "ann", Bob = "bob", Root = "";

    /// <summary>
    /// The keys are instance fields so that the very same objects go into the registrations NewHost
    /// builds and into the dialogs made in the constructor and in Cards.
    /// </summary>
    readonly DialogKey<ShareFileViewModel, ShareCloudItemRequest> shareKey = new();
    readonly DialogKey<RenameCloudItemViewModel, RenameCloudItemRequest> renameKey = new();
    readonly DialogKey<TelreZoSetupTipViewModel> tipKey = new();
    readonly DialogKey<ShareFileAdvancedViewModel, ShareFileRequest> advancedKey = new();
    readonly DialogService dialogs;

    public CloudHost()
    {
        // Folder and Time are auto-property initializers, so they already hold values when the
        // constructor body starts using them.
        Logger = new FileLogger(Path.Combine(Folder, "logs"), Time);
        Drive = new(new Uri("http://127.0.0.1/drive/"), Time);
        Drive.AddAccount(Ann, "Ann", "ann.alias");
        Drive.AddAccount(Bob, "Bob", "bob.alias");
        Session = new MSConnectService(Drive);
        SignIn = new DriveAccountSignIn(Drive, Session, Ann);
        TelreZo = new TelreZoApp(Drive);
        // The lambda reads Editors when it is called, not now: Editors is assigned on the next
        // line because it needs Records itself, hence the null-forgiving operator.
        Records = new RecoveryFilesManager(Path.Combine(Folder, "recovery"), processId => Editors!.IsRunning(processId));
        Editors = new EditorWindowFactory(Records, Path.Combine(Folder, "crashes"), Time);
        RecentFiles = new RecentFilesStore(Path.Combine(Folder, "recent"));
        Opener = new LocalFileOpener(new WindowsListViewModelBase(Editors, Logger), new CloudFilesStore(Path.Combine(Folder, "cloud-files.xml")), RecentFiles, Session, Time);

        // The recording command stands where the browser and the file manager would.
        var command = Path.Combine(Folder, "record.sh");
        // The script appends its first argument as one line to opened.txt; the path is
        // single-quoted so the shell takes it as one word.
        File.WriteAllText(command, $"#!/bin/sh\necho \"$1\" >> '{Path.Combine(Folder, "opened.txt")}'\n");
        // Without the execute bit the shell cannot run the script; File.SetUnixFileMode is not
        // supported on Windows, so this host needs a Unix system.
        File.SetUnixFileMode(command, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Browser = new ShellBrowserLauncher(new NoticeUriOpenFailureDisplay(this, this, Logger), command);
        // The folder opener runs the same script as the browser, so pages and folders land in one
        // opened.txt, in the order the script ran.
        Factory = new CloudBrowserViewModelFactory(Session, new TelreZoWebsite(Session, Urls, Browser), new ShellFolderOpener(command), Time,
            new RecordedOpenDocuments(Records, Logger), Records, TelreZo, Logger);

        // The service gets a factory that wraps a new host in a Scope for each showing, a root
        // host of its own, and this host as presenter.
        dialogs = new DialogService(() => new Scope(NewHost()), NewHost(), this);
        // The share dialog gives back no answer, while the rename dialog answers with a string;
        // the five trailing arguments are all this host.
        FileDialogs = new CloudFileDialogs(new Dialog<ShareFileViewModel, ShareCloudItemRequest>(dialogs, shareKey),
            new AnsweringDialog<RenameCloudItemViewModel, string, RenameCloudItemRequest>(dialogs, renameKey), this, this, this, this, this);
        AdvancedShare = new AnsweringDialog<ShareFileAdvancedViewModel, ShareFileAnswer, ShareFileRequest>(dialogs, advancedKey);

        // Made on a context that runs what is posted at once, as the test's own thread would run it.
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new InlineContext());
        Dispatcher = new SynchronizationContextDispatcher();
        // Putting the earlier context back, even when it was null, leaves the test thread as it
        // was before the host existed.
        SynchronizationContext.SetSynchronizationContext(previous);
    }

    /// <summary>
    /// Each host gets its own directory with the "cloud-" prefix, and Dispose deletes all of it.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("cloud-").FullName;
    /// <summary>
    /// A fixed start keeps every logged and stored time the same from run to run; it moves only
    /// when a test advances it.
    /// </summary>
    public FakeTimeProvider Time { get; } = new(new DateTimeOffset(2026, 3, 2, 9, 0, 0, TimeSpan.Zero));
    public FileLogger Logger { get; }
    public InMemoryDrive Drive { get; }
    public MSConnectService Session { get; }
    public DriveAccountSignIn SignIn { get; }
    public TelreZoApp TelreZo { get; }
    public InstalledProducts InstalledProducts { get; } = new();
    public RecoveryFilesManager Records { get; }
    public EditorWindowFactory Editors { get; }
    public RecentFilesStore RecentFiles { get; }
    public ILocalFileOpener Opener { get; }
    /// <summary>
    /// Outbox, Temp and Settings build a new object on every read, each over the same path under
    /// Folder.
    /// </summary>
    public OutboxShareService Outbox => new(Path.Combine(Folder, "outbox"));
    public string TempFolder => Path.Combine(Folder, "temp");
    public FileSystem Temp => new(TempFolder);
    public IAnsweringDialog<ShareFileAdvancedViewModel, ShareFileAnswer, ShareFileRequest> AdvancedShare { get; }
    public OfficeSuiteUrlBuilder Urls { get; } = new(new Uri("http://127.0.0.1/suite/"));
    public ShellBrowserLauncher Browser { get; }
    public CloudBrowserViewModelFactory Factory { get; }
    public CloudFileDialogs FileDialogs { get; }
    public IDispatcher Dispatcher { get; }
    /// <summary>
    /// Only these two extensions count as kinds the pane opens.
    /// </summary>
    public CloudFileKinds Kinds { get; } = CloudFileKinds.Of([".docx", ".xlsx"]);
    public SharedSettingsRepository Settings => new(Path.Combine(Folder, "settings.json"));

    /// <summary>What the user does with each dialog shown; the presenter closes it when the user did not.</summary>
    public Action<IDialogViewModel> User { get; set; } = _ => { };
    /// <summary>
    /// AskAsync returns this for every question, whatever it asks, not only for deletions.
    /// </summary>
    public OkCancel DeleteAnswer { get; set; } = OkCancel.Ok;
    /// <summary>
    /// Entries arrive in order of showing: share requests from the registration, dialog view models
    /// from PresentAsync, and notices and questions from ShowAsync and AskAsync.
    /// </summary>
    public List<object> Shown { get; } = [];

    /// <summary>The pages and folders opened, once the command has recorded as many.</summary>
    public string[] Opened(int count)
    {
        var path = Path.Combine(Folder, "opened.txt");
        // The script runs in its own process, so this polls up to 200 times at 25 ms, about five
        // seconds, for the file to reach count lines.
        for (var wait = 0; wait < 200 && (!File.Exists(path) || File.ReadAllLines(path).Length < count); wait++)
            Thread.Sleep(25);
        // After the wait it returns whatever lines exist, which may be fewer than count, or an
        // empty array if nothing was ever opened.
        return File.Exists(path) ? File.ReadAllLines(path) : [];
    }

    /// <summary>A local document in the host's folder, holding 1, 2, 3.</summary>
    public string LocalFile(string name)
    {
        var path = Path.Combine(Folder, name);
        // These are three raw bytes, not text.
        File.WriteAllBytes(path, [1, 2, 3]);
        return path;
    }

    public OpenCloudMyFilesViewModel MyFiles() => Factory.CreateMyFiles(Kinds, Opener, FileDialogs);

    /// <summary>
    /// The tip dialog uses tipKey, so its view model reaches PresentAsync and User like every other
    /// dialog here.
    /// </summary>
    public TelreZoCardsViewModel Cards() => new(InstalledProducts, TelreZo, Settings, Urls, Browser,
        new AnsweringDialog<TelreZoSetupTipViewModel, TelreZoSetupTipAnswer>(dialogs, tipKey), this, Time, Logger, "pane");

    /// <summary>
    /// Every call also builds new cards, so two panes never share a TelreZoCardsViewModel.
    /// </summary>
    public TelreZoPaneViewModel Pane() => new(Session, SignIn, Dispatcher, Factory, Kinds, Opener, FileDialogs, TelreZo, Cards(), Logger);

    public Task ShowAsync(object notice)
    {
        Shown.Add(notice);
        return Task.CompletedTask;
    }

    public Task<OkCancel> AskAsync(object question)
    {
        Shown.Add(question);
        // The question is recorded before it is answered, so a test can check what was asked even
        // when the answer is Cancel.
        return Task.FromResult(DeleteAnswer);
    }

    /// <summary>
    /// User runs synchronously on the presenting thread. If it neither answered nor closed, the
    /// host is closed here, so every showing ends; with the default User each dialog closes
    /// unanswered.
    /// </summary>
    public Task PresentAsync(DialogSurface surface, DialogHost host)
    {
        Shown.Add(surface.ViewModel);
        User(surface.ViewModel);
        if (!host.IsClosed)
            host.Close();
        // The task comes from the host, so the service waits on the same close that an answer
        // inside User would cause.
        return host.Closed;
    }

    public void Dispose() => Directory.Delete(Folder, recursive: true);

    /// <summary>The share dialog for a drive item, as the registration builds it.</summary>
    public ShareFileViewModel ShareDialog(ShareCloudItemRequest request, IClipboard clipboard) =>
        new(request, Session, Outbox, clipboard, this, Time, Logger);

    /// <summary>The share dialog for a local or drive file, as the registration builds it, over the transfer and telemetry given.</summary>
    public ShareFileAdvancedViewModel AdvancedShareDialog(ShareFileRequest request, DialogSession<ShareFileAnswer> session, IHttpFileTransfer transfer, ITelemetry telemetry) =>
        new(request, session, Session, SignIn, Temp, transfer, Outbox, new MemoryClipboard(), this, this, Time, Logger, telemetry);

    /// <summary>A sync folder that the installed TelreZo app syncs for Ann.</summary>
    public string SyncRoot()
    {
        // CreateDirectory does nothing if the folder exists, so calling SyncRoot twice gives back
        // the same path.
        var root = Directory.CreateDirectory(Path.Combine(Folder, "TelreZo")).FullName;
        // Setting both the installed flag and Ann's profile makes the app report Ann's sync folder
        // at this root.
        TelreZo.IsInstalled = true;
        TelreZo.Profile = new TelreZoProfile(Ann, root);
        return root;
    }

    DialogHost NewHost()
    {
        var registrations = new List<IDialogRegistration>();
        // The host is created before its registrations are added; the factories below capture it,
        // so each session belongs to the host whose registration made it.
        var host = new DialogHost(registrations);
        registrations.Add(new DialogRegistration<ShareFileViewModel, View<ShareFileViewModel>, ShareCloudItemRequest>(shareKey, request =>
        {
            // The request goes into Shown before the view model is built, so a share showing
            // records the request first and then the view model from PresentAsync.
            Shown.Add(request);
            // The share dialog uses the non-generic session because it produces no answer.
            return new Owned<ShareFileViewModel>(ShareDialog(request, new MemoryClipboard()), new DialogSession(host));
        }, () => new()));
        registrations.Add(new DialogRegistration<RenameCloudItemViewModel, View<RenameCloudItemViewModel>, RenameCloudItemRequest>(renameKey, request =>
        {
            var session = new DialogSession<string>(host);
            return new Owned<RenameCloudItemViewModel>(new(request, session), session);
        }, () => new()));
        registrations.Add(new DialogRegistration<ShareFileAdvancedViewModel, View<ShareFileAdvancedViewModel>, ShareFileRequest>(advancedKey, request =>
        {
            var session = new DialogSession<ShareFileAnswer>(host);
            // Each advanced showing transfers through Drive and records into its own new
            // KeptTelemetry.
            return new Owned<ShareFileAdvancedViewModel>(AdvancedShareDialog(request, session, Drive, new KeptTelemetry()), session);
        }, () => new()));
        registrations.Add(new DialogRegistration<TelreZoSetupTipViewModel, View<TelreZoSetupTipViewModel>>(tipKey, () =>
        {
            var session = new DialogSession<TelreZoSetupTipAnswer>(host);
            return new Owned<TelreZoSetupTipViewModel>(new(session), session);
        }, () => new()));
        return host;
    }

    sealed class InlineContext : SynchronizationContext
    {
        /// <summary>
        /// Post runs the callback on the calling thread before returning, instead of queueing it.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object? state) => callback(state);
    }
}
