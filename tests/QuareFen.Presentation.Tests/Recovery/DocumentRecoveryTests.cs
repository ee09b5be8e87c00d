/*
 * Tests how records left by earlier editor sessions become recoverable documents, and how the
 * recovery tab reopens them. Each test gets a fresh TabsHost, and the constructor builds a
 * CloudFilesStore file and a RecoverableDocuments instance on its records, folder and logger.
 * Records are written through Left, with times relative to the host's clock. The tests then list
 * them with List or ListNotOpenIn and recover them through the tab's RecoverCommand. They check
 * the launched editors' command lines against ArgumentsBuilder's output.
 */
using MiraLor.FileSystemInteractions.Recovery;
using MiraLor.FileSystemInteractions.XmlSerialization;
using QuareFen.Docking.Shared;
using QuareFen.Presentation.Recovery;
using QuareFen.Presentation.Tests.TabbedWindows;
using QuareFen.Windows.CommandLine;
using QuareFen.Windows.FileSystemInteractions;

namespace QuareFen.Presentation.Tests.Recovery;

public sealed class DocumentRecoveryTests : IDisposable
{
    private readonly TabsHost host = new();
    private readonly CloudFilesStore store;
    private readonly RecoverableDocuments documents;

    public DocumentRecoveryTests()
    {
        // The store supplies display names for cloud keys. A cloud record with no entry here is
        // not listed, as the last test shows.
        store = new CloudFilesStore(Path.Combine(host.Folder, "cloud-files.xml"));
        documents = new RecoverableDocuments(host.Records, store, host.Logger);
    }

    public void Dispose() => host.Dispose();

    /// <summary>
    /// Maps a tab's command line to the file key it opens, so ListNotOpenIn can tell which recorded
    /// documents are already open. It gives null when the extractor finds no key.
    /// </summary>
    private static FileKey DocumentOf(string commandLine) =>
        new CommandLineFileKeyExtractor().TryExtract(CommandLineArguments.Split(commandLine), out var key) ? key : null!;

    /// <summary>
    /// Offsets from the host clock's current UTC time. Hours(-1) is newer than Hours(-2), and the
    /// lists sort by this value.
    /// </summary>
    private DateTime Hours(int hours) => host.Time.GetUtcNow().UtcDateTime.AddHours(hours);

    /// <summary>A record a previous session's editor left behind.</summary>
    private void Left(FileKey key, DateTime? lastAccess) => host.Records.Save(new RecoverableFile(key, lastAccess, 90));

    [Fact]
    public async Task Documents_left_unsaved_and_not_open_are_recovered_in_tabs_and_the_tab_closes_after_the_last()
    {
        // This editor is opened first, so it is host.Editors.Launched[0], and the recovered
        // editors are [1] and [2].
        await host.OpenAsync("Open.docx");
        var budget = new CloudFileKey("me@drive", "me@drive", "k1");
        store.Add(budget, "Budget.xlsx", "v3");
        Left(budget, Hours(-1));
        Left(new LocalFileKey(Path.Combine(host.Folder, "Notes.docx")), Hours(-2));
        // A record of the document open in the tab is left out, though written by another process.
        Left(new LocalFileKey(Path.Combine(host.Folder, "Open.docx")), Hours(-3));

        // Open.docx's record is dropped because an open tab's command line extracts to the same
        // key. Budget (-1 h) then comes before Notes (-2 h).
        var offered = documents.ListNotOpenIn(host.List.Tabs, DocumentOf);
        var tab = new DocumentRecoveryTabViewModel(documents, offered, "Recover", host.Logger);
        host.List.AddTab(tab);

        Assert.Equal(["Budget.xlsx", "Notes.docx"], offered.Select(document => document.Name));
        // The documents are recovered one after another. After the second, no entries remain, and
        // the tab removes itself (Parent is null).
        await tab.RecoverCommand.ExecuteAsync(offered[0]);
        await tab.RecoverCommand.ExecuteAsync(offered[1]);

        var editors = host.Editors.Launched;
        Assert.Equal(ArgumentsBuilder.GetOpenCloudFileArguments("k1", "me@drive", "Budget.xlsx", "v3", "me@drive"), editors[1].CommandLine);
        Assert.Equal(ArgumentsBuilder.GetOpenLocalFileArguments(Path.Combine(host.Folder, "Notes.docx")), editors[2].CommandLine);
        Assert.All(editors.Skip(1), editor => Assert.Equal(TabLoadPhase.RestorePersisted, editor.Phase));
        // Recovered tabs are appended after the existing one, and the recovery tab is no longer in
        // the list.
        Assert.Equal(["Open.docx", "Budget.xlsx", "Notes.docx"], host.List.Tabs.Select(open => open.Title));
        Assert.Null(tab.Parent);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Closing_the_recovery_tab_discards_the_rest_only_when_they_are_not_reviewed_later(bool reviewLater)
    {
        Left(new LocalFileKey(Path.Combine(host.Folder, "Notes.docx")), Hours(-1));
        Left(new NewFileKey("Document1"), Hours(-2));
        var offered = documents.List();
        var tab = new DocumentRecoveryTabViewModel(documents, offered, "Recover", host.Logger) { ReviewFilesLater = reviewLater };
        host.List.AddTab(tab);
        // Only offered[0], the newer Notes.docx, is recovered, so the Document1 record is still
        // pending when the tab closes.
        await tab.RecoverCommand.ExecuteAsync(offered[0]);

        Assert.True(await tab.TryClose());

        Assert.DoesNotContain(tab, host.List.Tabs);
        // With ReviewFilesLater false, the unrecovered record is discarded on close; with true it
        // stays in the records.
        Assert.Equal(reviewLater, host.Records.Contains(new NewFileKey("Document1")));
    }

    [Fact]
    public void The_list_is_newest_first_and_skips_what_it_cannot_name_or_reopen()
    {
        var link = new SharedLinkKey(new CloudFileId("owner@drive", "k2"));
        var cloud = new CloudFileKey("me@drive", new CloudFileId("me@drive", "k1"));
        store.Add(link, "Shared.docx", null);
        store.Add(cloud, "Budget.xlsx", null);
        Left(new LocalFileKey(Path.Combine(host.Folder, "Notes.docx")), Hours(-3));
        // A record with no last access time sorts after every dated one, so Shared.docx comes
        // last.
        Left(link, null);
        Left(new NewFileKey("Document1"), Hours(-1));
        Left(cloud, Hours(-2));
        // Skipped: a cloud file with a version, one with no name recorded, an empty path.
        Left(new CloudFileKey("me@drive", "me@drive", "k3") { Version = "7" }, Hours(0));
        Left(new CloudFileKey("me@drive", "me@drive", "k4"), Hours(0));
        Left(new LocalFileKey(""), Hours(0));

        var listed = documents.List();

        // Order traced: Document1 (-1 h), Budget (-2 h), Notes (-3 h), Shared (no time). The three
        // records dated Hours(0) would be first, but none of them appears.
        Assert.Equal(["Document1", "Budget.xlsx", "Notes.docx", "Shared.docx"], listed.Select(document => document.Name));
        Assert.Equal(ArgumentsBuilder.GetRecoverNewFileArguments("Document1"), listed[0].CommandLine);
        Assert.Equal(ArgumentsBuilder.GetOpenSharedLinkArguments("owner@drive", "k2", "Shared.docx"), listed[3].CommandLine);
        // Left saves every record with process id 90, and each listed document carries it over.
        Assert.All(listed, document => Assert.Equal(90, document.ProcessId));
    }
}
