/*
 * Drives the cloud file pane end to end: My files and Shared with me lists, the sync-folder list
 * on disk, the app download and setup cards, and the website link. Each test signs Ann or Bob in
 * through the host and fills the in-memory drive or the sync folder. It then runs the view models'
 * commands and checks their lists, their failures, the dialogs shown and what was opened or
 * launched. The host records shown dialogs in Shown and answers them through User and
 * DeleteAnswer. The last tests check item ordering and the filter on file kinds directly.
 */
using MiraLor.Cloud;
using OfficeSuite.MSConnect.Data;
using QuareFen.Presentation.CloudFiles;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Presentation.Sharing;
using QuareFen.Stubs;
using static QuareFen.Presentation.Tests.CloudFiles.CloudHost;

namespace QuareFen.Presentation.Tests.CloudFiles;

/// <summary>
/// The cloud pane, its browsers and cards, through the factory, the real sources and the account
/// session over the in-memory drive and a temporary sync folder.
/// </summary>
public sealed class CloudFilesTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own host and temporary folder.
    /// </summary>
    readonly CloudHost host = new();

    public void Dispose() => host.Dispose();

    [Fact]
    public async Task MyFilesListsEveryPageSortsKeepingTheSelectionAndWalksTheFolders()
    {
        await host.SignIn.SignInAsync();
        var docs = host.Drive.CreateFolder(Ann, Root, "Docs");
        // The cache folder, the dot-file and the .txt file are all left out, so the listing holds
        // Docs plus the 120 generated files: 121 items.
        host.Drive.CreateFolder(Ann, Root, "_FileCommanderFolder_cache");
        host.Drive.AddFile(Ann, Root, ".plan.docx", [1]);
        host.Drive.AddFile(Ann, Root, "notes.txt", [1]);
        // Each file is stamped one minute later than the one before, so date order matches number
        // order and f119 is the newest.
        for (var i = 0; i < 120; i++)
        {
            host.Time.Advance(TimeSpan.FromMinutes(1));
            host.Drive.AddFile(Ann, Root, $"f{i:000}.docx", [1]);
        }
        var plan = host.Drive.AddFile(Ann, docs.Key, "Plan.docx", [1]);
        var list = host.MyFiles();

        await list.LoadCommand.ExecuteAsync(null);

        Assert.Equal(121, list.Items.Count);
        Assert.Equal(["Docs", "f000.docx", "f001.docx"], list.Items.Take(3).Select(item => item.Name));
        // With the folder first, index 5 is f004.
        list.SelectedItem = list.Items[5];
        list.SortByDateCommand.Execute(null);
        // Two clicks end on DateDescending; the folder stays first and the selection still points
        // at f004 after re-sorting.
        list.SortByDateCommand.Execute(null);
        Assert.Equal(CloudFilesSort.DateDescending, list.AppliedSort);
        Assert.Equal(["Docs", "f119.docx", "f118.docx"], list.Items.Take(3).Select(item => item.Name));
        Assert.Equal("f004.docx", list.SelectedItem!.Name);

        await list.OpenItemCommand.ExecuteAsync(list.Items.Single(item => item.Name == "Docs"));
        // The root crumb has an empty name.
        Assert.Equal(["", "Docs"], list.Crumbs.Select(crumb => crumb.Name));
        await list.OpenItemCommand.ExecuteAsync(Assert.Single(list.Items));
        // Docs holds only Plan.docx, and opening it launches an editor whose command line carries
        // the file's drive key.
        Assert.Contains(plan.Key, Assert.Single(host.Editors.Launched).CommandLine);

        await list.NavigateCommand.ExecuteAsync(list.Crumbs[0]);
        Assert.True(list.IsAtRoot);
        Assert.Equal(121, list.Items.Count);

        // Another account's list starts at its own root.
        await list.OpenItemCommand.ExecuteAsync(list.Items.Single(item => item.Name == "Docs"));
        await new DriveAccountSignIn(host.Drive, host.Session, Bob).SignInAsync();
        // Signing in as Bob and reloading drops Ann's open folder and lists Bob's root, which
        // holds nothing.
        await list.LoadCommand.ExecuteAsync(null);
        Assert.True(list.IsAtRoot);
        Assert.True(list.IsEmpty);
    }

    [Theory]
    [InlineData("unreachable", CloudFailureKind.NoConnection, null)]
    [InlineData("folder gone", CloudFailureKind.Server, ApiErrorCode.FileNotFound)]
    [InlineData("session ended", CloudFailureKind.Unexpected, null)]
    public async Task AFailedListingShowsItsKindAndRetryListsTheSameFolderAgain(string failure, CloudFailureKind kind, ApiErrorCode? code)
    {
        await host.SignIn.SignInAsync();
        var docs = host.Drive.CreateFolder(Ann, Root, "Docs");
        host.Drive.AddFile(Ann, docs.Key, "Plan.docx", [1]);
        var list = host.MyFiles();
        await list.LoadCommand.ExecuteAsync(null);
        switch (failure)
        {
            case "unreachable": host.Drive.Unreachable = true; break;
            case "folder gone": await host.Drive.Delete(Ann, host.Session.User.Token, docs.Key, default); break;
            case "session ended": host.Drive.RevokeTokens(Ann); break;
        }

        // Items[0] is Docs, so opening it is the listing that fails.
        await list.OpenItemCommand.ExecuteAsync(list.Items[0]);

        Assert.Equal(new CloudFilesFailure(kind, code), list.Failure);
        Assert.False(list.HasLoaded);
        Assert.Equal(kind == CloudFailureKind.Unexpected, Log().Contains("failed while listing a folder"));

        host.Drive.Unreachable = false;
        await host.SignIn.SignInAsync();
        // Retry lists Docs again, not the root; only the deleted folder is still failing
        // afterwards.
        await list.RetryCommand.ExecuteAsync(null);
        Assert.Equal(["", "Docs"], list.Crumbs.Select(crumb => crumb.Name));
        Assert.Equal(failure == "folder gone", list.Failure is not null);
    }

    [Fact]
    public async Task MyFilesRenamesDeletesAndSharesAfterAskingAndRefusesAFileOpenInAnEditor()
    {
        await host.SignIn.SignInAsync();
        var plan = host.Drive.AddFile(Ann, Root, "Plan.docx", [1]);
        host.Drive.AddFile(Ann, Root, "Budget.docx", [1]);
        var list = host.MyFiles();
        await list.LoadCommand.ExecuteAsync(null);
        var item = list.Items.Single(shown => shown.Name == "Plan.docx");

        await list.OpenItemCommand.ExecuteAsync(item);
        await list.RenameCommand.ExecuteAsync(item);
        await list.DeleteCommand.ExecuteAsync(item);
        // While the file is open in an editor, rename is blocked; delete still asks first and is
        // then refused as in use.
        Assert.Equal([new RenameBlockedByOpenDocument("Plan.docx"), new DeleteCloudItem("Plan.docx", false), new CloudItemInUse("Plan.docx")], host.Shown);

        // Once the editor has crashed, its record holds nothing open: the dialog refuses a name the
        // folder holds and takes a new one.
        host.Editors.Exit(host.Editors.Launched[0].ProcessId, 1, TimeSpan.FromMinutes(1));
        var record = Assert.Single(host.Records.GetRecoverableFiles()).FileKey;
        NameProblem? problem = null;
        // The user first types a name the folder already holds, which sets AlreadyExists, then a
        // free name, and confirms.
        host.User = shown =>
        {
            var rename = (RenameCloudItemViewModel)shown;
            rename.Name = "Budget";
            problem = rename.Problem;
            rename.Name = "Final";
            rename.RenameCommand.Execute(null);
        };
        host.Drive.Unreachable = true;
        await list.RenameCommand.ExecuteAsync(item);
        // A failed rename shows the generic error.
        Assert.Equal(new GenericError(), host.Shown[^1]);
        host.Drive.Unreachable = false;
        await list.RenameCommand.ExecuteAsync(item);
        Assert.Equal(NameProblem.AlreadyExists, problem);
        // The extension is kept, and the file keeps its drive key under the new name.
        Assert.Equal(plan.Key, host.Drive.Find(Ann, Root, "Final.docx")?.Key);
        var renamed = list.Items.Single(shown => shown.Name == "Final.docx");
        host.User = _ => { };

        await list.ShareCommand.ExecuteAsync(renamed);
        Assert.Equal(plan.Key, host.Shown.OfType<ShareCloudItemRequest>().Single().DriveFileId.Key);

        // Cancelling the confirmation leaves the item in the list.
        host.DeleteAnswer = OkCancel.Cancel;
        await list.DeleteCommand.ExecuteAsync(renamed);
        Assert.Contains(renamed, list.Items);
        host.DeleteAnswer = OkCancel.Ok;
        host.Drive.Unreachable = true;
        await list.DeleteCommand.ExecuteAsync(renamed);
        Assert.Equal(new CloudItemDeleteFailed("Final.docx"), host.Shown[^1]);
        host.Drive.Unreachable = false;
        await list.DeleteCommand.ExecuteAsync(renamed);
        Assert.Null(host.Drive.Find(Ann, Root, "Final.docx"));
        Assert.DoesNotContain(renamed, list.Items);
        // A successful delete removes the file from the drive, the item from the list and the
        // file's recovery record.
        Assert.False(host.Records.Contains(record));
    }

    [Fact]
    public async Task SharedWithMeListsTheSharedFoldersAndThePaneTheSharedFilesOnceSignedIn()
    {
        // Archive is created a day before Team but shared with Ann a day after it.
        var archive = host.Drive.CreateFolder(Bob, Root, "Archive");
        host.Time.Advance(TimeSpan.FromDays(1));
        var team = host.Drive.CreateFolder(Bob, Root, "Team");
        host.Drive.AddFile(Bob, team.Key, "Budget.xlsx", [1]);
        var q1 = host.Drive.CreateFolder(Bob, team.Key, "Q1");
        host.Drive.AddFile(Bob, q1.Key, "Notes.docx", [1]);
        host.Drive.AddFile(Bob, q1.Key, "photo.png", [1]);
        host.Drive.ShareWith(Bob, team.Key, Ann);
        host.Time.Advance(TimeSpan.FromDays(1));
        host.Drive.ShareWith(Bob, archive.Key, Ann);
        using var pane = new SharedFilesPaneViewModel(host.Session, host.SignIn, host.Dispatcher, host.Factory, host.Kinds, host.Opener);
        host.Session.Initialize();

        pane.Show();
        Assert.Equal(TelreZoPaneState.SignedOut, pane.State);
        // Signed out, the pane has no files list to show.
        Assert.Null(pane.Files);
        await pane.SignInCommand.ExecuteAsync(null);

        Assert.Equal(TelreZoPaneState.SignedIn, pane.State);
        await pane.Files!.LoadCommand.ExecutionTask!;
        // The pane lists the shared files, including Notes.docx from the subfolder Q1; photo.png
        // is not listed.
        Assert.Equal(["Budget.xlsx", "Notes.docx"], pane.Files.Items.Select(item => item.Name));
        Assert.False(pane.Files.CanOpenInBrowser);

        var shared = host.Factory.CreateSharedWithMe(host.Kinds, host.Opener);
        await shared.LoadCommand.ExecuteAsync(null);
        shared.SortByDateCommand.Execute(null);
        // After one click on the date sort, Team, which was shared first, comes before Archive.
        Assert.Equal(["Team", "Archive"], shared.Items.Select(item => item.Name));
        Assert.Equal("Bob", ((CloudFileItem)shared.Items[0]).OwnerName);
        Assert.False(shared.CanOpenInBrowser);
        await shared.OpenItemCommand.ExecuteAsync(shared.Items[0]);
        // Inside a shared folder, the subfolder Q1 comes before the file.
        Assert.Equal(["Q1", "Budget.xlsx"], shared.Items.Select(item => item.Name));
    }

    [Fact]
    public async Task TheSyncFolderListsTheDiskOpensRenamesDeletesAndSharesItsFiles()
    {
        await host.SignIn.SignInAsync();
        var root = host.SyncRoot();
        var docs = host.Drive.CreateFolder(Ann, Root, "Docs");
        var plan = host.Drive.AddFile(Ann, docs.Key, "Plan.docx", [1]);
        Directory.CreateDirectory(Path.Combine(root, "Docs"));
        // The folder, the dot-file, the .txt file and Old.docx are all written to disk, but only
        // Docs and Old.docx are listed.
        foreach (var name in new[] { "Docs/Plan.docx", ".hidden.docx", "notes.txt", "Old.docx" })
            File.WriteAllBytes(Path.Combine(root, name), [1]);
        var list = host.Factory.CreateLocal(root, host.Kinds, host.Opener, host.FileDialogs);

        await list.LoadCommand.ExecuteAsync(null);
        Assert.Equal(["Docs", "Old.docx"], list.Items.Select(item => item.Name));
        await list.OpenItemCommand.ExecuteAsync(list.Items[0]);
        var file = Assert.Single(list.Items);

        await list.ShareCommand.ExecuteAsync(file);
        // Sharing a file on disk uses the drive key of the drive file at the same path.
        Assert.Equal(plan.Key, host.Shown.OfType<ShareCloudItemRequest>().Single().DriveFileId.Key);
        await list.OpenItemCommand.ExecuteAsync(file);
        Assert.Contains("Plan.docx", Assert.Single(host.Editors.Launched).CommandLine);
        // Exit code 0 closes the editor normally, so rename and delete are no longer blocked.
        host.Editors.Exit(host.Editors.Launched[0].ProcessId, 0, TimeSpan.FromMinutes(1));

        host.User = shown =>
        {
            ((RenameCloudItemViewModel)shown).Name = "Final";
            ((RenameCloudItemViewModel)shown).RenameCommand.Execute(null);
        };
        await list.RenameCommand.ExecuteAsync(file);
        // The file is renamed on disk, and its extension is kept.
        Assert.Equal([Path.Combine(root, "Docs", "Final.docx")], Directory.GetFiles(Path.Combine(root, "Docs")));
        await list.DeleteCommand.ExecuteAsync(Assert.Single(list.Items));
        Assert.Empty(Directory.GetFiles(Path.Combine(root, "Docs")));
        Assert.True(list.IsEmpty);

        await list.OpenInFileExplorerCommand.ExecuteAsync(null);
        Assert.Equal([root], host.Opened(1));
        Directory.Delete(root, recursive: true);
        // Once the sync folder no longer exists, the command starts the app instead.
        await list.OpenInFileExplorerCommand.ExecuteAsync(null);
        Assert.True(host.TelreZo.IsRunning);
    }

    [Fact]
    public async Task ThePaneListsWhileShownTheSyncFolderOnlyOfTheSyncedAccountTheWebListOncePerAccountAndOffersSetup()
    {
        using var pane = host.Pane();
        host.Session.Initialize();
        Assert.Equal(TelreZoPaneState.SignedOut, pane.State);
        // The app syncs another account, so Ann's My files is the web list and setup is offered.
        host.TelreZo.IsInstalled = true;
        // The app is installed but syncs Bob's account, so Ann gets the web list and is offered
        // setup.
        host.TelreZo.Profile = new TelreZoProfile(Bob, host.Folder);
        host.Drive.AddFile(Ann, Root, "Plan.docx", [1]);
        host.User = shown => ((TelreZoSetupTipViewModel)shown).NotNowCommand.Execute(null);

        await pane.SignInCommand.ExecuteAsync(null);
        Assert.Equal(TelreZoPaneState.SignedIn, pane.State);
        // No My files list exists until the pane is shown.
        Assert.Null(pane.MyFiles);
        Assert.IsType<TelreZoSetupTipViewModel>(Assert.Single(host.Shown));
        Assert.True(pane.Cards.IsSetupCardShown);

        pane.Show();
        var web = Assert.IsType<OpenCloudMyFilesViewModel>(pane.MyFiles);
        Assert.Equal("Plan.docx", Assert.Single(web.Items).Name);
        host.Drive.AddFile(Ann, Root, "Later.docx", [1]);
        pane.ShowSharedWithMeCommand.Execute(null);
        Assert.True(pane.SharedWithMe.IsEmpty);
        pane.ShowMyFilesCommand.Execute(null);
        Assert.Same(web, pane.MyFiles);
        // The web list is built once per account: switching tabs keeps the same instance and does
        // not reload it, so Later.docx is missing.
        Assert.Single(web.Items);

        File.WriteAllBytes(Path.Combine(host.SyncRoot(), "Local.docx"), [1]);
        pane.Show();
        // Once the sync root exists, the next Show replaces the web list with the disk list and
        // the setup card goes away.
        var local = Assert.IsType<OpenLocalMyFilesViewModel>(pane.MyFiles);
        await local.LoadCommand.ExecutionTask!;
        Assert.Equal("Local.docx", Assert.Single(local.Items).Name);
        Assert.False(pane.Cards.IsSetupCardShown);
    }

    [Fact]
    public async Task TheCardsOfferTheAppUntilItIsInstalledAndItsSetupAfterNotNow()
    {
        var cards = host.Cards();
        cards.RefreshDownloadCard();
        Assert.True(cards.IsDownloadCardShown);
        await cards.DownloadCommand.ExecuteAsync(null);
        // The download link carries ref=pane.
        Assert.Equal(["http://127.0.0.1/suite/telrezo/download?ref=pane"], host.Opened(1));

        // Failures are logged and hide the card.
        await cards.SetUpCommand.ExecuteAsync(null);
        // Setting up before the app is installed shows the generic error.
        Assert.Equal(new GenericError(), Assert.Single(host.Shown));
        // Unreadable settings hide the download card and are logged, rather than being thrown.
        File.WriteAllText(Path.Combine(host.Folder, "settings.json"), "{");
        cards.RefreshDownloadCard();
        Assert.False(cards.IsDownloadCardShown);
        Assert.Contains("could not tell whether to offer the TelreZo app", Log());
        File.Delete(Path.Combine(host.Folder, "settings.json"));

        host.InstalledProducts.Installed.Add(QuareFen.Modules.Modules.TelreZo);
        host.TelreZo.IsInstalled = true;
        cards.RefreshDownloadCard();
        // With the app installed, neither card is shown until setup has been offered and put off.
        cards.RefreshSetupCard(accountSynced: false);
        Assert.False(cards.IsDownloadCardShown);
        Assert.False(cards.IsSetupCardShown);

        host.User = shown => ((TelreZoSetupTipViewModel)shown).NotNowCommand.Execute(null);
        await cards.OfferSetupAsync();
        Assert.True(cards.IsSetupCardShown);
        cards.CloseSetupCardCommand.Execute(null);
        cards.RefreshSetupCard(accountSynced: false);
        // Closing the setup card keeps it away on the next refresh.
        Assert.False(cards.IsSetupCardShown);

        host.User = shown => ((TelreZoSetupTipViewModel)shown).SetUpCommand.Execute(null);
        await cards.OfferSetupAsync();
        // Choosing set up starts the app and hides the card.
        Assert.True(host.TelreZo.IsRunning);
        Assert.False(cards.IsSetupCardShown);
    }

    [Fact]
    public void AClosedCardStaysAwayForSevenDays()
    {
        var cards = host.Cards();
        cards.RefreshDownloadCard();
        cards.CloseDownloadCardCommand.Execute(null);

        // Exactly seven days after closing, the card is still hidden.
        host.Time.Advance(TimeSpan.FromDays(7));
        cards.RefreshDownloadCard();
        Assert.False(cards.IsDownloadCardShown);

        host.Time.Advance(TimeSpan.FromSeconds(1));
        // A new cards object is used, so the close time is read back rather than held in memory;
        // one second past seven days, the card returns.
        var later = host.Cards();
        later.RefreshDownloadCard();
        Assert.True(later.IsDownloadCardShown);
    }

    [Fact]
    public async Task TheWebsiteOpensSignedInToTheAccountAndAPageThatCannotOpenIsTold()
    {
        await host.SignIn.SignInAsync();
        var list = host.MyFiles();

        await list.OpenInBrowserCommand.ExecuteAsync(null);

        var url = new Uri(Assert.Single(host.Opened(1)));
        Assert.Equal("http://127.0.0.1/suite/drive/", url.GetLeftPart(UriPartial.Path));
        // The query carries an exchange code that the drive redeems for Ann.
        Assert.Equal(Ann, host.Drive.RedeemExchangeCode(url.Query.Split("code=")[1]));
        Assert.Null(list.WebsiteFailure);

        // The browser path does not exist, so opening the site fails and shows a UriOpenError
        // naming the address.
        var missing = new ShellBrowserLauncher(new NoticeUriOpenFailureDisplay(host, host, host.Logger), Path.Combine(host.Folder, "no-browser"));
        await new TelreZoWebsite(host.Session, host.Urls, missing).OpenAsync(default);
        Assert.StartsWith("http://127.0.0.1/suite/drive/", Assert.IsType<UriOpenError>(Assert.Single(host.Shown)).Url);
    }

    [Fact]
    public void FoldersComeFirstWhateverTheOrder()
    {
        var now = host.Time.GetUtcNow();
        // Names a, b and c go to late, the folder and early, so name order and date order differ.
        FileItem folder = new LocalFileItem("/b", "b", true, now), early = new LocalFileItem("/c", "c", false, now),
            late = new LocalFileItem("/a", "a", false, now.AddDays(2));
        FileItem shared = new CloudFileItem(new MiraLor.Cloud.FileId(Bob, "k"), "s", false, now.AddDays(5), now.AddDays(1), "Bob");
        FileItem[] items = [late, early, folder];

        // For example, NameAscending gives the folder first, then a (late), then c (early); every
        // sort keeps the folder in front.
        Assert.Equal([folder, late, early], items.Order(CloudFileOrder.ByModified.For(CloudFilesSort.NameAscending)));
        Assert.Equal([folder, early, late], items.Order(CloudFileOrder.ByModified.For(CloudFilesSort.NameDescending)));
        Assert.Equal([folder, early, late], items.Order(CloudFileOrder.ByModified.For(CloudFilesSort.DateAscending)));
        Assert.Equal([folder, late, early], items.Order(CloudFileOrder.ByModified.For(CloudFilesSort.DateDescending)));
        // A row with no share date sits by its change date.
        Assert.Equal([early, shared, late], new[] { late, shared, early }.Order(CloudFileOrder.BySharedOn.For(CloudFilesSort.DateAscending)));
    }

    [Fact]
    public void TheKindsOfferFoldersAndTheFilesEndingInOneOfTheirExtensions()
    {
        var kinds = CloudFileKinds.Of([".docx"]);

        // Extensions match without regard to case, but only at the end of the name.
        Assert.True(kinds.Offers("Plan.DOCX", false));
        Assert.False(kinds.Offers("Plan.docx.bak", false));
        Assert.True(kinds.Offers("Photos", true));
        // An empty extension list offers every file.
        Assert.True(CloudFileKinds.Of([]).Offers("photo.png", false));
    }

    /// <summary>
    /// Returns empty text when nothing has been logged yet.
    /// </summary>
    string Log() => File.Exists(host.Logger.FilePath) ? File.ReadAllText(host.Logger.FilePath) : "";
}
