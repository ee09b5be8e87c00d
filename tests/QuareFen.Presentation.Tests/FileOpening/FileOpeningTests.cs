/*
 * Tests LocalFileOpener over the TabsHost. Opening a local file, a drive file and a shared link
 * launches one editor and one tab each, and the drive names stored in CloudFilesStore let recovery
 * name every document after the editors crash. The theory checks that CommandLineFileKeyExtractor
 * reads each line ArgumentsBuilder builds back into the key of its document, and the last test
 * that other arguments yield none.
 */
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions.XmlSerialization;
using QuareFen.MSConnect;
using QuareFen.Presentation.Recovery;
using QuareFen.Presentation.Tests.TabbedWindows;
using QuareFen.RecentFiles;
using QuareFen.Stubs;
using QuareFen.Windows.CommandLine;
using QuareFen.Windows.FileSystemInteractions;

namespace QuareFen.Presentation.Tests.FileOpening;

public sealed class FileOpeningTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own host, which Dispose
    /// cleans up.
    /// </summary>
    private readonly TabsHost host = new();

    public void Dispose() => host.Dispose();

    [Fact]
    public async Task The_opener_opens_documents_in_tabs_and_records_cloud_names_for_recovery()
    {
        var store = new CloudFilesStore(Path.Combine(host.Folder, "cloud-files.xml"));
        // The drive behind this session has no accounts; the opener is only asked to open, not to
        // reach the drive.
        ILocalFileOpener opener = new LocalFileOpener(host.Windows, store, new RecentFilesStore(Path.Combine(host.Folder, "recent")), new MSConnectService(new InMemoryDrive(new Uri("http://127.0.0.1/"), host.Time)), host.Time);
        var local = Path.Combine(host.Folder, "Notes.docx");

        Assert.True(await opener.OpenOrRecoverLocalFile(local));
        Assert.True(await opener.OpenOrRecoverCloudFile(new DriveFile("me@drive", "me@drive", "k1", "Budget.xlsx", "Drive > Plans")));
        Assert.True(await opener.OpenOrRecoverSharedLink("owner@drive", "k2", "Shared.docx", "Owner", "view"));

        Assert.Equal(["Notes.docx", "Budget.xlsx", "Shared.docx"], host.List.Tabs.Select(tab => tab.Title));
        // Editors are launched in the order of opening, and the drive file's line carries a null
        // version.
        Assert.Equal(
            [
                ArgumentsBuilder.GetOpenLocalFileArguments(local),
                ArgumentsBuilder.GetOpenCloudFileArguments("k1", "me@drive", "Budget.xlsx", null, "me@drive"),
                ArgumentsBuilder.GetOpenSharedLinkArguments("owner@drive", "k2", "Shared.docx"),
            ],
            host.Editors.Launched.Select(editor => editor.CommandLine));

        // Once the editors have crashed, recovery names the drive files from the store.
        foreach (var editor in host.Editors.Launched.ToList())
            host.Editors.Exit(editor.ProcessId, 3, TimeSpan.FromSeconds(5));
        // Recovery looks in the same store the opener wrote to, so drive documents get their
        // stored names.
        var recoverable = new RecoverableDocuments(host.Records, store, host.Logger).List();
        // Order() sorts the names because the order of the listing is not asserted.
        Assert.Equal(["Budget.xlsx", "Notes.docx", "Shared.docx"], recoverable.Select(document => document.Name).Order());
    }

    /// <summary>
    /// The local path holds a space and quotes, so quoting must survive the round trip through
    /// Split.
    /// </summary>
    public static TheoryData<string, FileKey> Lines => new()
    {
        { ArgumentsBuilder.GetOpenLocalFileArguments("/home/a b/\"Q\".docx"), new LocalFileKey("/home/a b/\"Q\".docx") },
        { ArgumentsBuilder.GetRecoverNewFileArguments("Document 1"), new NewFileKey("Document 1") },
        { ArgumentsBuilder.GetOpenCloudFileArguments("k1", "me@drive", "Q 1.xlsx", "v3", "team@drive"), new CloudFileKey("me@drive", "team@drive", "k1") },
        { ArgumentsBuilder.GetOpenSharedLinkArguments("owner@drive", "k2", "Shared.docx"), new SharedLinkKey(new CloudFileId("owner@drive", "k2")) },
        // A relaunch after a crash adds its switch, which names no document.
        { ArgumentsBuilder.GetRecoverNewFileArguments("Document1") + " /crashed-guest-pid=12", new NewFileKey("Document1") },
    };

    [Theory]
    [MemberData(nameof(Lines))]
    public void The_extractor_reads_each_built_command_line_back_into_its_document(string commandLine, FileKey expected)
    {
        // Split is the inverse of the builder's quoting, and TryExtract reads the split arguments
        // back into a key.
        Assert.True(new CommandLineFileKeyExtractor().TryExtract(CommandLineArguments.Split(commandLine), out var key));
        Assert.Equal(expected, key);
    }

    [Fact]
    public void The_extractor_finds_no_document_in_other_arguments()
    {
        // Switches and a bare file name alone are not taken as a document.
        Assert.False(new CommandLineFileKeyExtractor().TryExtract(["/crashed-guest-pid=12", "/account=me", "Notes.docx"], out _));
    }
}
