/*
 * Runs the recent files panel end to end on a CloudHost, which holds a fake clock, an in-memory
 * drive, the recent files store, the session, the editor launcher and the outbox. Each test seeds
 * the drive or the store, builds a fresh panel with Panel, loads it and runs its commands. It then
 * compares the items shown with what the drive and the store keep afterwards. Sharing commands
 * finish on their own, so those tests poll with Eventually; tests that need a drive listing to
 * stall set ListTime and advance the clock by hand.
 */
using System.IO.Compression;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.ShareFiles;
using OfficeSuite.MSConnect.Data;
using QuareFen.MSConnect.Login;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Presentation.RecentFiles;
using QuareFen.Presentation.Sharing;
using QuareFen.Presentation.Tests.CloudFiles;
using QuareFen.RecentFiles;
using QuareFen.RecentFiles.DataFilters;
using QuareFen.RecentFiles.JsonSerialization;
using QuareFen.RecentFiles.Scheduling;
using QuareFen.Windows.CommandLine;
using static QuareFen.Presentation.Tests.CloudFiles.CloudHost;

namespace QuareFen.Presentation.Tests.RecentFiles;

/// <summary>
/// The recent files panel over the real store and service, the account session and the in-memory
/// drive, composed on the cloud pane's host.
/// </summary>
public sealed class RecentFilesTests : IDisposable
{
    /// <summary>
    /// The drive category that Opened records into and that the filter asks for.
    /// </summary>
    const string Category = "documents";
    readonly CloudHost host = new();
    readonly RecentFileFilter filter = new(Category, [".docx"]);

    public void Dispose() => host.Dispose();

    /// <summary>
    /// The local file is opened first, then Shared, then Fav is marked, then Plan a minute later
    /// each, so the favourite sits between the recents opened before and after it.
    /// </summary>
    [Fact]
    public async Task LoadingShowsTheDrivesListsAndTheStoreNewestFirstInGroups()
    {
        await host.SignIn.SignInAsync();
        Assert.True(await host.Opener.OpenOrRecoverLocalFile(host.LocalFile("Notes.docx")));
        host.Time.Advance(TimeSpan.FromMinutes(1));
        Opened(Bob, "Shared.docx");
        await host.Drive.MarkFavorite(Ann, host.Session.User.Token, host.Drive.AddFile(Ann, Root, "Fav.docx", [1]), default);
        host.Time.Advance(TimeSpan.FromMinutes(1));
        Opened(Ann, "Plan.docx");
        var panel = Panel();

        await panel.LoadAsync();

        Assert.Equal(["Plan.docx", "Fav.docx", "Shared.docx", "Notes.docx"], Names(panel));
        Assert.Equal([RecentFilesGroup.Today, RecentFilesGroup.Favorites, RecentFilesGroup.Today, RecentFilesGroup.Today], panel.Items.Select(item => item.Group));
        Assert.True(Cloud(panel, "Shared.docx").IsSharedByOtherUser);
        // Four items fit in the first pages, so neither list offers more.
        Assert.False(panel.HasMoreCloudRecents || panel.HasMoreCloudFavorites);

        // The store keeps what the sync brought, for a panel that cannot reach the drive.
        host.Drive.Unreachable = true;
        // The drive is now unreachable, so this panel can show only what the first load left in
        // the store.
        var offline = Panel();
        await offline.LoadAsync();
        Assert.Equal(Names(panel), Names(offline));
    }

    [Fact]
    public async Task ThePanelReloadsOnSignInAndSignOutAndWhenADocumentIsOpened()
    {
        // Plan is recorded on the drive alone, so nothing shows while signed out.
        Opened(Ann, "Plan.docx");
        var panel = Panel();
        await panel.LoadAsync();
        Assert.Empty(panel.Items);

        // No LoadAsync follows: signing in reloads the panel by itself.
        await host.SignIn.SignInAsync();
        Assert.Equal(["Plan.docx"], Names(panel));

        Assert.True(await host.Opener.OpenOrRecoverLocalFile(host.LocalFile("Notes.docx")));
        Assert.Equal(["Notes.docx", "Plan.docx"], Names(panel));

        // Signing out empties the panel without a reload call.
        host.Session.User.Set(User.NotLogged);
        Assert.Empty(panel.Items);
    }

    [Fact]
    public Task ASignOutWhileMoreIsLoadingReloadsThePanelAfterThePage() =>
        // Off xunit's synchronization context, the page comes in as soon as the fake clock fires.
        Task.Run(async () =>
        {
            await host.SignIn.SignInAsync();
            // Twenty-one recents leave one for a second page, since the first load shows twenty.
            for (var n = 0; n < 21; n++)
                Opened(Ann, $"R{n:00}.docx");
            var panel = Panel();
            await panel.LoadAsync();
            // From here each drive listing waits a second on the fake clock, so the next page is
            // still pending when the user signs out.
            host.Drive.ListTime = TimeSpan.FromSeconds(1);

            panel.LoadMoreRecentsCommand.Execute(null);
            host.Session.User.Set(User.NotLogged);
            // The late page must not bring items back, and the updating flag must be cleared.
            host.Time.Advance(TimeSpan.FromSeconds(1));

            Assert.Empty(panel.Items);
            Assert.False(panel.IsCloudFilesUpdating);
        });

    [Fact]
    public Task OverlappingLoadsCollapseIntoOneMoreAndSharingIsRefusedMeanwhile() =>
        // Off xunit's synchronization context, the loads go on as soon as the fake clock fires.
        Task.Run(async () =>
        {
            await host.SignIn.SignInAsync();
            host.RecentFiles.RecordLocalFile(Ann, host.LocalFile("Notes.docx"), Now);
            var panel = Panel();
            var loads = 0;
            // Counts each time IsCloudFilesUpdating turns true, that is, each load that actually
            // reaches the drive.
            panel.PropertyChanged += (_, e) => loads += e.PropertyName == nameof(panel.IsCloudFilesUpdating) && panel.IsCloudFilesUpdating ? 1 : 0;
            host.Drive.ListTime = TimeSpan.FromSeconds(1);

            var first = panel.LoadAsync();
            // These calls return while the first is still waiting on the clock; the test expects
            // them to fold into one further load, giving two in all.
            await panel.LoadAsync();
            await panel.LoadAsync();
            // Emailing while a load runs is expected to show GenericError and create no outbox
            // folder.
            panel.EmailLocalFileCommand.Execute(Item<RecentLocalFileViewModel>(panel));
            // Six one-second steps leave time for both loads' drive listings to finish.
            for (var step = 0; step < 6; step++)
                host.Time.Advance(TimeSpan.FromSeconds(1));
            await first;

            Assert.Equal(2, loads);
            Assert.False(panel.IsCloudFilesUpdating);
            Assert.Equal([new GenericError()], host.Shown);
            Assert.False(Directory.Exists(host.Outbox.Folder));
        });

    [Fact]
    public async Task TheTopTenListsHoldTheNewestOpenedAndTheNewestPinned()
    {
        await host.SignIn.SignInAsync();
        Opened(Ann, "Plan.docx");
        await host.Drive.MarkFavorite(Ann, host.Session.User.Token, host.Drive.AddFile(Ann, Root, "Fav.docx", [1]), default);
        // Recorded after Plan, a minute apart, so 12 is the newest and every numbered file is
        // newer than Plan.
        for (var n = 1; n <= 12; n++)
            host.RecentFiles.RecordLocalFile(Ann, $"/docs/{n:00}.docx", Now.AddMinutes(n));
        var panel = Panel();
        await panel.LoadAsync();
        panel.PinLocalFileCommand.Execute(Item<RecentLocalFileViewModel>(panel, "01.docx"));
        panel.PinLocalFileCommand.Execute(Item<RecentLocalFileViewModel>(panel, "02.docx"));

        panel.SetFilter(RecentsType.Top10Recent);
        // With 01 and 02 pinned, the ten newest are 12 down to 03.
        Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(n => $"{n:00}.docx"), Names(panel));
        panel.SetFilter(RecentsType.Top10Favorite);
        // Pinned local files come newest first, then the drive favourite; All holds the twelve
        // local files plus Plan and Fav.
        Assert.Equal(["02.docx", "01.docx", "Fav.docx"], Names(panel));
        panel.SetFilter(RecentsType.All);
        Assert.Equal(14, panel.Items.Count);
    }

    [Fact]
    public async Task NoMoreThanFifteenLocalFilesAndLinksArePinned()
    {
        // Sixteen items in all, recorded under the empty account as signed-out entries, one more
        // than the limit.
        for (var n = 1; n <= 15; n++)
            host.RecentFiles.RecordLocalFile("", $"/docs/{n}.docx", Now);
        host.RecentFiles.RecordSharedLink("", Bob, "k1", "Link.docx", "Bob", "read", Now);
        var panel = Panel();
        await panel.LoadAsync();

        foreach (var item in panel.Items.ToList())
        {
            if (item is RecentSharedLinkViewModel link)
                panel.PinSharedLinkCommand.Execute(link);
            else
                panel.PinLocalFileCommand.Execute((RecentLocalFileViewModel)item);
        }

        // Pinning all sixteen leaves fifteen marked, both in the panel and in the store.
        Assert.Equal(15, panel.Items.Count(item => item.IsFavourite));
        var kept = host.RecentFiles.Read("").LocalRecentFiles;
        Assert.Equal(15, kept.Files.Count(file => file.IsFavorite) + kept.SharedFiles.Count(link => link.IsFavorite));
    }

    [Fact]
    public async Task PinningUnpinningAndRemovingLocalFilesAndLinksChangeTheStore()
    {
        Assert.True(await host.Opener.OpenOrRecoverLocalFile(host.LocalFile("Notes.docx")));
        Assert.True(await host.Opener.OpenOrRecoverSharedLink(Bob, "k1", "Link.docx", "Bob", "read"));
        var panel = Panel();
        await panel.LoadAsync();
        var file = Item<RecentLocalFileViewModel>(panel);
        var link = Item<RecentSharedLinkViewModel>(panel);

        panel.PinLocalFileCommand.Execute(file);
        panel.PinSharedLinkCommand.Execute(link);
        // Once pinned, both items move to the Favorites group and the store marks both.
        Assert.All(panel.Items, item => Assert.Equal(RecentFilesGroup.Favorites, item.Group));
        Assert.True(Kept().Files.Single().IsFavorite && Kept().SharedFiles.Single().IsFavorite);

        panel.UnpinSharedLinkCommand.Execute(link);
        panel.RemoveLocalFileCommand.Execute(file);
        // The link stays, now unpinned, while the removed file leaves both the panel and the
        // store.
        Assert.Equal([link], panel.Items);
        Assert.Empty(Kept().Files);
        Assert.False(Kept().SharedFiles.Single().IsFavorite);

        // An entry the store lost meanwhile drops out when it is pinned.
        Directory.Delete(Path.Combine(host.Folder, "recent"), recursive: true);
        panel.PinSharedLinkCommand.Execute(link);
        Assert.Empty(panel.Items);
        Assert.Empty(host.Shown);

        LocalRecentFiles Kept() => host.RecentFiles.Read("").LocalRecentFiles;
    }

    /// <summary>
    /// A pinned drive file shows once, as its favourite entry, while the recent entry stays marked
    /// IsFavourite and both the drive and the store record the favourite.
    /// </summary>
    [Fact]
    public async Task PinningADriveFileMarksItOnTheDriveAndShowsItOnceAsAFavourite()
    {
        await host.SignIn.SignInAsync();
        var plan = Opened(Ann, "Plan.docx");
        var panel = Panel();
        await panel.LoadAsync();
        var recent = Cloud(panel, "Plan.docx");

        panel.PinDriveFileCommand.Execute(recent);
        var favorite = Assert.IsType<RecentCloudFileViewModel>(Assert.Single(panel.Items));
        Assert.Equal((false, RecentFilesGroup.Favorites, true), (favorite.IsRecent, favorite.Group, recent.IsFavourite));
        Assert.Equal(plan.Key, Assert.Single((await DriveFavorites()).Items!).FileResult.Key);
        var kept = host.RecentFiles.Read(Ann);
        Assert.Equal(plan.Key, kept.CloudFavoriteFiles.Files.Single().File.Key);
        Assert.True(kept.CloudRecentFiles.Files.Single().Favorite);

        panel.UnpinDriveFileCommand.Execute(favorite);
        // Unpinning brings back the very same recent entry instance.
        Assert.Same(recent, Assert.Single(panel.Items));
        Assert.False(recent.IsFavourite);
        Assert.Empty((await DriveFavorites()).Items!);
        Assert.Empty(host.RecentFiles.Read(Ann).CloudFavoriteFiles.Files);

        // Unpinned through its recent entry, the favourite entry goes too.
        panel.PinDriveFileCommand.Execute(recent);
        panel.UnpinDriveFileCommand.Execute(recent);
        Assert.Same(recent, Assert.Single(panel.Items));
        Assert.False(recent.IsFavourite);

        // Removing deletes the entry from the panel, the drive's recents and the store.
        panel.RemoveDriveFileCommand.Execute(recent);
        Assert.Empty(panel.Items);
        Assert.Empty((await host.Drive.ListRecentsOpt(Ann, host.Session.User.Token, Category, new ListOptions { Size = 5 }, null, default)).Items!);
        Assert.Empty(host.RecentFiles.Read(Ann).CloudRecentFiles.Files);
    }

    [Fact]
    public async Task OpeningAnItemOpensItWhereItIsAndMovesItToTheTop()
    {
        await host.SignIn.SignInAsync();
        var synced = Opened(Ann, "Synced.docx");
        var shared = Opened(Bob, "Shared.docx");
        var plan = Opened(Ann, "Plan.docx");
        var syncRoot = host.SyncRoot();
        File.WriteAllBytes(Path.Combine(syncRoot, "Synced.docx"), [1]);
        var notes = host.LocalFile("Notes.docx");
        host.RecentFiles.RecordLocalFile(Ann, notes, Now.AddDays(-1));
        host.RecentFiles.RecordSharedLink(Ann, Bob, "k1", "Link.docx", "Bob", "read", Now.AddDays(-1));
        var panel = Panel();
        await panel.LoadAsync();
        // Items are opened in panel order: Plan, Shared and Synced from the drive, newest first,
        // then Notes and Link from a day before.
        foreach (var item in panel.Items.ToList())
            panel.OpenRecentItemCommand.Execute(item);

        // An own drive file opens as a cloud file and another account's file as a shared link. A
        // drive file with a copy in the sync root opens from that path.
        Assert.Equal(
            [
                ArgumentsBuilder.GetOpenCloudFileArguments(plan.Key, Ann, "Plan.docx", null, Ann),
                ArgumentsBuilder.GetOpenSharedLinkArguments(Bob, shared.Key, "Shared.docx"),
                ArgumentsBuilder.GetOpenLocalFileArguments(Path.Combine(syncRoot, "Synced.docx")),
                ArgumentsBuilder.GetOpenLocalFileArguments(notes),
                ArgumentsBuilder.GetOpenSharedLinkArguments(Bob, "k1", "Link.docx"),
            ],
            host.Editors.Launched.Select(editor => editor.CommandLine));
        // What opened on this device is now the newest, the synced copy among the local files.
        Assert.Equal(["Link.docx", "Notes.docx", "Synced.docx"], Names(panel).Take(3).Order());
        // The clock has not moved since, so Notes now carries exactly Now as its access time.
        Assert.Equal(Now, host.RecentFiles.Read(Ann).LocalRecentFiles.Files.Single(file => file.FilePath == notes).AccessDateUtc);
    }

    [Fact]
    public async Task SharingMailsTheItemOrItsZipThroughTheShareDialogAndTheMailClient()
    {
        await host.SignIn.SignInAsync();
        host.RecentFiles.RecordLocalFile(Ann, host.LocalFile("Notes.docx"), Now);
        Opened(Ann, "Plan.docx");
        var link = host.Drive.AddFile(Bob, Root, "Link.docx", [6]);
        await host.Drive.SharePubliclyWithAccess(Bob, host.Drive.SignIn(Bob).Token, link, ShareAccess.AnyoneWithLink);
        host.RecentFiles.RecordSharedLink(Ann, Bob, link.Key, "Link.docx", "Bob", "read", Now);
        var panel = Panel();
        await panel.LoadAsync();

        // host.User answers the share dialog: zip-and-email for the local file, plain email for
        // the drive file.
        host.User = dialog => ((ShareFileAdvancedViewModel)dialog).ZipAndEmailCommand.Execute(null);
        panel.ShareLocalFileCommand.Execute(Item<RecentLocalFileViewModel>(panel));
        host.User = dialog => ((ShareFileAdvancedViewModel)dialog).EmailCommand.Execute(null);
        panel.ShareDriveFileCommand.Execute(Cloud(panel, "Plan.docx"));
        panel.ZipAndEmailSharedLinkCommand.Execute(Item<RecentSharedLinkViewModel>(panel));

        // All three messages must arrive and the temporary folder must be emptied before the
        // attachments are checked.
        await Eventually(() => Mailed().Count == 3 && Directory.GetFileSystemEntries(host.TempFolder).Length == 0);
        var mailed = Mailed();
        // Each zip holds one entry with the source bytes; Plan goes unzipped with the bytes Opened
        // gave it.
        Assert.Equal([1, 2, 3], Unzipped(mailed["Notes.zip"]));
        Assert.Equal([4, 5], mailed["Plan.docx"]);
        Assert.Equal([6], Unzipped(mailed["Link.zip"]));
    }

    [Fact]
    public async Task AnotherAccountsFileSharedWithTheUserIsMailedWithTheUsersRights()
    {
        await host.SignIn.SignInAsync();
        // Bob shares it with Ann alone: it has no public link.
        Opened(Bob, "Private.docx");
        var panel = Panel();
        await panel.LoadAsync();

        // The file has no public link, yet the email still carries its contents.
        panel.EmailDriveFileCommand.Execute(Cloud(panel, "Private.docx"));

        await Eventually(() => Mailed().ContainsKey("Private.docx"));
        Assert.Equal([4, 5], Mailed()["Private.docx"]);
    }

    [Fact]
    public async Task TheSignInAnswerSignsInAndFailuresShowTheirNotices()
    {
        host.RecentFiles.RecordLocalFile("", host.LocalFile("Notes.docx"), Now);
        var panel = Panel();
        await panel.LoadAsync();
        // Signed out, the share dialog offers sign-in, and choosing it signs the session in.
        host.User = dialog => ((ShareFileAdvancedViewModel)dialog).SignInCommand.Execute(null);
        panel.ShareLocalFileCommand.Execute(Item<RecentLocalFileViewModel>(panel));
        await Eventually(() => host.Session.User.IsLogged);

        var plan = Opened(Ann, "Plan.docx");
        await panel.LoadAsync();
        // The first attempt meets an unreachable drive and the second a deleted file, so one
        // notice of each kind is expected and nothing is mailed.
        host.Drive.Unreachable = true;
        panel.EmailDriveFileCommand.Execute(Cloud(panel, "Plan.docx"));
        host.Drive.Unreachable = false;
        await host.Drive.Delete(Ann, host.Session.User.Token, plan.Key, default);
        panel.ZipAndEmailDriveFileCommand.Execute(Cloud(panel, "Plan.docx"));

        await Eventually(() => host.Shown.Count(IsNotice) == 2);
        Assert.Contains(new NoConnectionError(), host.Shown);
        Assert.Contains(new GenericError(), host.Shown);
        Assert.Empty(Mailed());
        static bool IsNotice(object shown) => shown is GenericError or NoConnectionError;
    }

    [Fact]
    public async Task LoadingMoreFetchesThePagesAfterTheStoredCursorUntilTheLast()
    {
        await host.SignIn.SignInAsync();
        // Twenty-five recents and seven favourites exceed the first pages of twenty and five.
        for (var n = 0; n < 25; n++)
            Opened(Ann, $"R{n:00}.docx");
        for (var n = 0; n < 7; n++)
            await host.Drive.MarkFavorite(Ann, host.Session.User.Token, host.Drive.AddFile(Ann, Root, $"F{n}.docx", [1]), default);
        var panel = Panel();
        await panel.LoadAsync();
        Assert.Equal((20, 5, true, true), Counts());

        // A single load-more of each list brings all the remaining items and clears both HasMore
        // flags.
        panel.LoadMoreRecentsCommand.Execute(null);
        panel.LoadMoreFavoritesCommand.Execute(null);

        Assert.Equal((25, 7, false, false), Counts());
        // 32 distinct names show that no page repeated an item.
        Assert.Equal(32, Names(panel).Distinct().Count());

        (int, int, bool, bool) Counts() =>
            (panel.Items.Count(item => item is RecentCloudFileViewModel { IsRecent: true }), panel.Items.Count(item => item is RecentCloudFileViewModel { IsRecent: false }),
                panel.HasMoreCloudRecents, panel.HasMoreCloudFavorites);
    }

    [Fact]
    public void ItemsAreGroupedByDayAndWeekWithPinnedItemsAmongTheFavourites()
    {
        // A Wednesday: the Monday before is in its week whichever day a week starts on, the Friday before is not.
        var now = new DateTime(2026, 3, 4, 12, 0, 0, DateTimeKind.Local);
        var file = new CloudFile { Account = Ann, Key = "k", Name = "a.docx" };
        RecentFilesGroup Local(int days, bool pinned = false) =>
            RecentFilesGrouping.GroupOf(new RecentLocalFileViewModel(new LocalFileKey("/a.docx"), "a.docx", "/a.docx", pinned, now.AddDays(days).Date), now);
        RecentFilesGroup Drive(bool isRecent) =>
            RecentFilesGrouping.GroupOf(new RecentCloudFileViewModel(Ann, isRecent, true, now.AddDays(-30), "Ann", file), now);

        Assert.Equal(
            [RecentFilesGroup.Today, RecentFilesGroup.ThisWeek, RecentFilesGroup.Older, RecentFilesGroup.Favorites],
            [Local(0), Local(-2), Local(-5), Local(-30, pinned: true)]);
        // A drive file's favourite entry leads; its recent entry goes by its date even when pinned.
        Assert.Equal([RecentFilesGroup.Favorites, RecentFilesGroup.Older], [Drive(isRecent: false), Drive(isRecent: true)]);
    }

    DateTime Now => host.Time.GetUtcNow().UtcDateTime;

    /// <summary>
    /// Builds a new panel on the host's shared parts; the service factory gives each signed-in user
    /// a RecentFilesService over the same store and drive.
    /// </summary>
    RecentFilesViewModel Panel() => new(host.Session, filter, user => new RecentFilesService(user, host.RecentFiles, host.Drive, filter),
        host.TelreZo, new ShareFileService(host.Drive, host.Session, host.Outbox, host.Temp), host.Opener,
        new RecentFilesDialogOpener(host.AdvancedShare, host, host, host.SignIn), host.Logger, new DateTimeProvider(host.Time), host.Dispatcher);

    /// <summary>A file of <paramref name="owner"/>, shared with Ann when it is another's, that Ann opened a minute ago.</summary>
    FileId Opened(string owner, string name)
    {
        // The bytes 4 and 5 are what the mail tests expect to find in attachments.
        var file = host.Drive.AddFile(owner, Root, name, [4, 5]);
        if (owner != Ann)
            host.Drive.ShareWith(owner, file.Key, Ann);
        host.Drive.RecordOpened(Ann, file, Category);
        // Moving the clock a minute after each open makes every later file strictly newer.
        host.Time.Advance(TimeSpan.FromMinutes(1));
        return file;
    }

    /// <summary>
    /// The first page, up to five, of Ann's drive favourites.
    /// </summary>
    Task<ChangedListPager<FavoriteFileResult>> DriveFavorites() =>
        host.Drive.ListFavorites(Ann, host.Session.User.Token, new ListOptions { Size = 5 }, [], null, default);

    /// <summary>The attachments in the outbox, by name.</summary>
    Dictionary<string, byte[]> Mailed() => Directory.Exists(host.Outbox.Folder)
        ? Directory.GetFiles(host.Outbox.Folder).Select(message => Path.ChangeExtension(message, null))
            .SelectMany(Directory.GetFiles).ToDictionary(path => Path.GetFileName(path), File.ReadAllBytes)
        : [];

    /// <summary>
    /// Expects a zip with exactly one entry and returns that entry's bytes.
    /// </summary>
    static byte[] Unzipped(byte[] zip)
    {
        using var archive = new ZipArchive(new MemoryStream(zip));
        using var entry = archive.Entries.Single().Open();
        var content = new MemoryStream();
        entry.CopyTo(content);
        return content.ToArray();
    }

    static string[] Names(RecentFilesViewModel panel) => panel.Items.Select(item => item.Name).ToArray();

    /// <summary>
    /// Single fails the test when no item of the type matches, or more than one does; a null name
    /// matches any item.
    /// </summary>
    static T Item<T>(RecentFilesViewModel panel, string? name = null) where T : RecentFileViewModel =>
        panel.Items.OfType<T>().Single(item => name is null || item.Name == name);

    static RecentCloudFileViewModel Cloud(RecentFilesViewModel panel, string name) => Item<RecentCloudFileViewModel>(panel, name);

    /// <summary>Waits for what the panel's fire-and-forget commands finish on their own.</summary>
    static async Task Eventually(Func<bool> done)
    {
        // Polls every 25 ms for up to 200 tries, about five seconds, then fails if the condition
        // still does not hold.
        for (var wait = 0; wait < 200 && !done(); wait++)
            await Task.Delay(25);
        Assert.True(done());
    }
}
