/*
 * Tests two share dialogs. ShareFileViewModel shares an existing drive item.
 * ShareFileAdvancedViewModel uploads a local file to the drive, shares it, or closes with an
 * answer. Both are composed on a CloudHost with sign-in, an in-memory drive whose tokens can be
 * revoked, a fake clock, an outbox folder, a temp folder and a list of shown notices. A DialogHost
 * records whether the advanced dialog closed and with what answer. The helpers at the end build
 * the dialogs and read the drive's state back. PoolTransfer holds an upload until released and
 * finishes it off the caller's thread, and RefusingClipboard reports busy for a set number of
 * writes.
 */
using OfficeSuite.MSConnect.Data;
using OfficeSuite.MSConnect.FileTransfer;
using QuareFen.Clipboard;
using QuareFen.MSConnect.Login;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Presentation.Sharing;
using QuareFen.Presentation.Tests.CloudFiles;
using QuareFen.Presentation.Tests.IssueReporting;
using QuareFen.Stubs;
using QuareFen.Telemetry;
using static QuareFen.Presentation.Tests.CloudFiles.CloudHost;

namespace QuareFen.Presentation.Tests.Sharing;

/// <summary>
/// The share dialogs over the account session and the in-memory drive, composed on the cloud pane's host.
/// </summary>
public sealed class ShareFileTests : IDisposable
{
    readonly CloudHost cloud = new();
    readonly DialogHost host = new([]);
    /// <summary>
    /// Collects telemetry events; the local-file save test expects exactly one SharingLinkCreated.
    /// </summary>
    readonly KeptTelemetry telemetry = new();

    public void Dispose() => cloud.Dispose();


    [Fact]
    public async Task SharingADriveItemGetsChangesAndStopsItsLink()
    {
        await cloud.SignIn.SignInAsync();
        var file = cloud.Drive.AddFile(Ann, Root, "Plan.docx", [1]);
        var dialog = Dialog(file, new MemoryClipboard());

        await dialog.OpenAsync();
        Assert.False(dialog.IsShared);
        // An unshared item has no selected access, so the index is -1.
        Assert.Equal(-1, dialog.SelectedAccessIndex);

        await dialog.GetShareableLinkCommand.ExecuteAsync(null);
        var details = await Details(file);
        Assert.True(dialog.IsShared);
        Assert.Equal(details.ShareInformation!.PublicShareLink, dialog.Link);
        // A new link gets authenticated access until changed.
        Assert.Equal(ShareAccess.WhenAuthenticated, dialog.SelectedAccess);
        Assert.Equal("authenticated", details.PublicAccess);

        // Setting the index writes the new access to the drive at once; index 0 maps to
        // anyone-with-link.
        dialog.SelectedAccessIndex = 0;
        Assert.Equal("anyone", (await Details(file)).PublicAccess);

        // A dialog opened later finds the state the drive keeps.
        var reopened = Dialog(file, new MemoryClipboard());
        await reopened.OpenAsync();
        Assert.Equal(ShareAccess.AnyoneWithLink, reopened.SelectedAccess);
        Assert.Equal(dialog.Link, reopened.Link);

        // Stopping clears the link to an empty string and removes the share from the drive.
        await dialog.StopSharingCommand.ExecuteAsync(null);
        Assert.False(dialog.IsShared);
        Assert.Equal(string.Empty, dialog.Link);
        Assert.Null((await Details(file)).ShareInformation);
    }

    [Fact]
    public async Task AFailedLoadOrChangeSetsHasErrorAndRetryRepeatsIt()
    {
        await cloud.SignIn.SignInAsync();
        var file = cloud.Drive.AddFile(Ann, Root, "Plan.docx", [1]);
        var dialog = Dialog(file, new MemoryClipboard());

        // With Ann's tokens revoked, the dialog's drive calls fail, so the load sets HasError.
        cloud.Drive.RevokeTokens(Ann);
        await dialog.OpenAsync();
        Assert.True(dialog.HasError);

        await cloud.SignIn.SignInAsync();
        await dialog.RetryCommand.ExecuteAsync(null);
        Assert.False(dialog.HasError);

        cloud.Drive.RevokeTokens(Ann);
        // A failed access change sets HasError. The Retry below repeats this change, not just the
        // load, so the file ends up shared with "anyone".
        await dialog.ChangeAccessCommand.ExecuteAsync(ShareAccess.AnyoneWithLink);
        Assert.True(dialog.HasError);
        Assert.False(dialog.IsShared);

        await cloud.SignIn.SignInAsync();
        await dialog.RetryCommand.ExecuteAsync(null);
        Assert.False(dialog.HasError);
        Assert.True(dialog.IsShared);
        Assert.Equal("anyone", (await Details(file)).PublicAccess);
    }

    [Theory]
    [InlineData(3, true)]
    [InlineData(4, false)]
    public Task CopyingTheLinkAsksARefusingClipboardThreeTimesMore(int refusals, bool copied) =>
        // Off xunit's synchronization context, the dialog's waits go on as soon as the fake clock fires.
        Task.Run(async () =>
        {
            var clipboard = new RefusingClipboard(refusals);
            var dialog = await SharedDialogAsync(clipboard);

            var copying = dialog.CopyLinkToClipboardCommand.ExecuteAsync(null);
            for (var wait = 0; wait < 3; wait++)
                cloud.Time.Advance(TimeSpan.FromMilliseconds(200));
            await copying;

            // One first attempt plus three retries makes 4 writes in both cases.
            Assert.Equal(4, clipboard.Writes);
            Assert.Equal(copied ? dialog.Link : null, clipboard.Text);
            Assert.Equal(copied, dialog.ShareableLinkCopiedToClipboard);
            Assert.Equal(copied ? [] : [new GenericError()], cloud.Shown);

            // The copied flag resets once a further second passes on the fake clock.
            cloud.Time.Advance(TimeSpan.FromSeconds(1));
            Assert.False(dialog.ShareableLinkCopiedToClipboard);
        });

    [Fact]
    public async Task SendingTheLinkHandsItToTheShareService()
    {
        var dialog = await SharedDialogAsync(new MemoryClipboard());

        await dialog.SendEmailCommand.ExecuteAsync(null);

        // Sending writes one message file to the outbox folder, holding the link and the file
        // name.
        var message = File.ReadAllText(Assert.Single(Directory.GetFiles(cloud.Outbox.Folder)));
        Assert.Contains(dialog.Link, message);
        Assert.Contains("Plan.docx", message);
    }

    [Fact]
    public async Task SavingALocalFileUploadsACopySharesItAndShowsItsLink()
    {
        await cloud.SignIn.SignInAsync();
        // The local file holds the bytes [1, 2, 3], which the upload must carry unchanged.
        var path = cloud.LocalFile("Report.docx");
        var dialog = Advanced(ShareFileRequest.ForLocalFile(path));
        await dialog.OpenAsync();

        await dialog.SaveCommand.ExecuteAsync(null);

        var uploaded = cloud.Drive.Find(Ann, Root, "Report.docx")!;
        Assert.Equal([1, 2, 3], cloud.Drive.ReadFile(uploaded));
        // The user's document stays, and the upload copy is gone.
        Assert.True(File.Exists(path));
        // The upload goes from a copy in the temp folder, which is deleted afterwards.
        Assert.Empty(Directory.GetFileSystemEntries(cloud.TempFolder));
        var details = await Details(uploaded);
        Assert.True(dialog.IsShared);
        Assert.Equal(details.ShareInformation!.PublicShareLink, dialog.Link);
        Assert.Equal(ShareAccessFactory.FromMSConnectString(details.PublicAccess), dialog.SelectedAccess);
        Assert.IsType<SharingLinkCreated>(Assert.Single(telemetry.Events));
        Assert.False(dialog.IsSaving);

        await dialog.SendEmailCommand.ExecuteAsync(null);
        Assert.Contains(dialog.Link, File.ReadAllText(Assert.Single(Directory.GetFiles(cloud.Outbox.Folder))));
        // Sending from the advanced dialog closes it with no answer (ShareFileAnswer.None).
        Assert.True(host.IsClosed);
        Assert.Equal(ShareFileAnswer.None, host.Result);
    }

    [Fact]
    public async Task TheFileIsUploadedUnderTheCleanedName()
    {
        // Each ':', '"', '?' and space becomes one '_'. "Q3:" plus two spaces gives "Q3___", '"'
        // gives '_', then "draft", the closing quote and space give "__", then "v2", and '?' gives
        // the last '_'.
        const string typed = "Q3:  \"draft\" v2?", cleaned = "Q3___draft__v2_";
        await cloud.SignIn.SignInAsync();
        var dialog = Advanced(ShareFileRequest.ForLocalFile(cloud.LocalFile("Report.docx")));

        dialog.FileNameWithoutExtension = typed;
        await dialog.SaveCommand.ExecuteAsync(null);

        Assert.Equal(cleaned, dialog.FileNameWithoutExtension);
        // The cleaned name gets the local file's extension on the drive.
        Assert.NotNull(cloud.Drive.Find(Ann, Root, cleaned + ".docx"));
    }

    /// <summary>
    /// "file gone" and "drive unreachable" show the same Failed notice.
    /// </summary>
    public static TheoryData<string, object> Failures => new()
    {
        { "name too long", new GenericError(GenericError.Keys.InvalidFileNameTooLong) },
        { "already in the drive", new DriveFileAlreadyExists() },
        { "session rejected", new GenericError(GenericError.Keys.NotLogged) },
        { "file gone", new GenericError(GenericError.Keys.Failed) },
        { "drive unreachable", new GenericError(GenericError.Keys.Failed) },
    };

    [Theory]
    [MemberData(nameof(Failures))]
    public async Task AFailedSaveShowsItsNotice(string failure, object notice)
    {
        await cloud.SignIn.SignInAsync();
        var path = cloud.LocalFile("Report.docx");
        var dialog = Advanced(ShareFileRequest.ForLocalFile(path));
        var signedOut = 0;
        cloud.Session.SignedOut += (_, _) => signedOut++;
        switch (failure)
        {
            // 251 characters plus the extension draws the too-long notice.
            case "name too long": dialog.FileNameWithoutExtension = new string('a', 251); break;
            case "already in the drive": cloud.Drive.AddFile(Ann, Root, "Report.docx", [9]); break;
            case "session rejected": cloud.Drive.RevokeTokens(Ann); break;
            case "file gone": File.Delete(path); break;
            case "drive unreachable": cloud.Drive.Unreachable = true; break;
        }

        await dialog.SaveCommand.ExecuteAsync(null);

        Assert.Equal(notice, Assert.Single(cloud.Shown));
        Assert.False(dialog.IsSaving);
        Assert.False(dialog.IsShared);
        Assert.False(host.IsClosed);
        var rejected = failure == "session rejected";
        // Only a rejected session signs the user out: the session and the dialog both lose the
        // login, and SignedOut fires once.
        Assert.Equal(!rejected, cloud.Session.User.IsLogged);
        Assert.Equal(!rejected, dialog.IsUserLogged);
        Assert.Equal(rejected ? 1 : 0, signedOut);
        // A refused or failed upload leaves no copy of the document behind, and the document as it was.
        if (failure is "already in the drive" or "session rejected" or "drive unreachable")
        {
            Assert.Empty(Directory.GetFileSystemEntries(cloud.TempFolder));
            Assert.Equal([1, 2, 3], File.ReadAllBytes(path));
        }
    }

    [Fact]
    public async Task CancelStopsTheUploadAndClosesTheDialog()
    {
        await cloud.SignIn.SignInAsync();
        // A five-second upload is still running when Cancel executes.
        cloud.Drive.UploadTime = TimeSpan.FromSeconds(5);
        var path = cloud.LocalFile("Report.docx");
        var dialog = Advanced(ShareFileRequest.ForLocalFile(path));

        var saving = dialog.SaveCommand.ExecuteAsync(null);
        dialog.CancelCommand.Execute(null);
        await saving;

        Assert.True(host.IsClosed);
        Assert.Equal(ShareFileAnswer.None, host.Result);
        // The cancelled upload leaves nothing on the drive, the source in place and no temp copy.
        Assert.Null(cloud.Drive.Find(Ann, Root, "Report.docx"));
        Assert.True(File.Exists(path));
        Assert.Empty(Directory.GetFileSystemEntries(cloud.TempFolder));
    }

    [Fact]
    public async Task ADialogGoneBeforeItsCancelledUploadStopsIsNotClosedAgain()
    {
        await cloud.SignIn.SignInAsync();
        // The transfer waits on Started, so the upload stays pending across the cancel and the
        // dispose.
        var transfer = new PoolTransfer(cloud.Drive);
        var dialog = Advanced(ShareFileRequest.ForLocalFile(cloud.LocalFile("Report.docx")), transfer);

        var saving = dialog.SaveCommand.ExecuteAsync(null);
        dialog.CancelCommand.Execute(null);
        dialog.Dispose();
        // Releasing after Dispose makes the cancelled upload end on a dialog whose session is
        // gone.
        transfer.Started.SetResult();
        await saving;

        // Its session is disposed with it, so a late close would throw.
        Assert.False(host.IsClosed);
        Assert.Empty(Directory.GetFileSystemEntries(cloud.TempFolder));
    }

    [Fact]
    public void ASaveWhoseTransferEndsOnAPoolThreadTellsTheViewOnItsOwnThread()
    {
        // The final assertion requires every PropertyChanged to arrive on this thread, including
        // those raised after the upload finishes on a pool thread.
        var windowThread = Environment.CurrentManagedThreadId;
        List<int> told = [];
        var transfer = new PoolTransfer(cloud.Drive);
        IssueReportTests.OnOneThread(async () =>
        {
            await cloud.SignIn.SignInAsync();
            var dialog = Advanced(ShareFileRequest.ForLocalFile(cloud.LocalFile("Report.docx")), transfer);
            dialog.PropertyChanged += (_, _) => told.Add(Environment.CurrentManagedThreadId);

            var saving = dialog.SaveCommand.ExecuteAsync(null);
            // Started is set from a pool thread. Because of the transfer's ConfigureAwait(false),
            // the upload resumes there.
            await Task.Run(transfer.Started.SetResult);
            await saving;

            Assert.True(dialog.IsShared);
        });

        Assert.All(told, thread => Assert.Equal(windowThread, thread));
    }

    [Theory]
    [InlineData(ShareFileAnswer.Email)]
    [InlineData(ShareFileAnswer.ZipAndEmail)]
    [InlineData(ShareFileAnswer.SignIn)]
    public void AnAnswerClosesTheDialogWithIt(ShareFileAnswer answer)
    {
        var dialog = Advanced(ShareFileRequest.ForLocalFile(cloud.LocalFile("Report.docx")));

        // Email and ZipAndEmail have their own commands, and the default arm covers SignIn.
        var command = answer switch
        {
            ShareFileAnswer.Email => dialog.EmailCommand,
            ShareFileAnswer.ZipAndEmail => dialog.ZipAndEmailCommand,
            _ => dialog.SignInCommand,
        };
        command.Execute(null);

        Assert.True(host.IsClosed);
        Assert.Equal(answer, host.Result);
    }

    [Fact]
    public async Task ADriveFileRequestLoadsItsShareState()
    {
        await cloud.SignIn.SignInAsync();
        var file = cloud.Drive.AddFile(Ann, Root, "Plan.docx", [1]);
        // The share is made on the drive before the dialog exists, so OpenAsync must read it back.
        var link = await cloud.Drive.SharePubliclyWithAccess(Ann, cloud.Session.User.Token, file, ShareAccess.AnyoneWithLink);
        var dialog = Advanced(ShareFileRequest.ForDriveFile(file));

        await dialog.OpenAsync();

        Assert.False(dialog.IsNewFile);
        Assert.True(dialog.IsShared);
        Assert.Equal(link, dialog.Link);
        Assert.Equal(ShareAccess.AnyoneWithLink, dialog.SelectedAccess);
    }

    [Fact]
    public async Task TheSignInStateFollowsSigningIn()
    {
        // Built before signing in, the dialog must pick up the later sign-in without being
        // reopened.
        var dialog = Advanced(ShareFileRequest.ForLocalFile(cloud.LocalFile("Report.docx")));
        Assert.False(dialog.IsUserLogged);

        await cloud.SignIn.SignInAsync();

        Assert.True(dialog.IsUserLogged);
        Assert.Equal("Ann", dialog.UserName);
        Assert.Equal("ann.alias", dialog.CurrentAlias);
    }

    [Theory]
    [InlineData("anyone", ShareAccess.AnyoneWithLink)]
    [InlineData("authenticated", ShareAccess.WhenAuthenticated)]
    [InlineData(null, ShareAccess.None)]
    public void TheServersAccessNamesMapToShareAccess(string? name, ShareAccess access) =>
        Assert.Equal(access, ShareAccessFactory.FromMSConnectString(name));

    ShareFileViewModel Dialog(FileId file, IClipboard clipboard) =>
        cloud.ShareDialog(new ShareCloudItemRequest(file, "Plan.docx", false), clipboard);

    /// <summary>
    /// Every advanced dialog gets a new DialogSession over the same host, so IsClosed and Result
    /// reflect the dialog under test. Without a transfer, the drive uploads directly.
    /// </summary>
    ShareFileAdvancedViewModel Advanced(ShareFileRequest request, IHttpFileTransfer? transfer = null) =>
        cloud.AdvancedShareDialog(request, new DialogSession<ShareFileAnswer>(host), transfer ?? cloud.Drive, telemetry);

    /// <summary>
    /// Returns a dialog that is already open and shared, with its link generated.
    /// </summary>
    async Task<ShareFileViewModel> SharedDialogAsync(IClipboard clipboard)
    {
        await cloud.SignIn.SignInAsync();
        var file = cloud.Drive.AddFile(Ann, Root, "Plan.docx", [1]);
        var dialog = Dialog(file, clipboard);
        await dialog.OpenAsync();
        await dialog.GetShareableLinkCommand.ExecuteAsync(null);
        return dialog;
    }

    /// <summary>
    /// Reads the drive's view of the file as Ann with the session's current token.
    /// </summary>
    Task<FileDetailsResult> Details(FileId file) => cloud.Drive.FileDetails(Ann, cloud.Session.User.Token, file.Account, file.Key);

    /// <summary>The drive's transfer, started on a pool thread once <see cref="Started"/> is set, as an HTTP client ends its calls there.</summary>
    sealed class PoolTransfer(IHttpFileTransfer drive) : IHttpFileTransfer
    {
        /// <summary>
        /// Completing this releases every pending upload.
        /// </summary>
        public TaskCompletionSource Started { get; } = new();

        public async Task<FileResult> UploadAsync(string path, string folderKey, User user, IProgress<int> progress, CancellationToken cancellationToken)
        {
            // Without ConfigureAwait(false), the upload would resume on the awaiting context
            // instead of the thread that set Started.
            await Started.Task.ConfigureAwait(false);
            return await drive.UploadAsync(path, folderKey, user, progress, cancellationToken);
        }

        public Task ShareInDefaultAliasAsync(FileId file, User user) => drive.ShareInDefaultAliasAsync(file, user);

        public Task DownloadAsync(FileId file, User? user, string path, CancellationToken cancellationToken) =>
            drive.DownloadAsync(file, user, path, cancellationToken);
    }

    /// <summary>A clipboard another program holds for the first writes.</summary>
    sealed class RefusingClipboard(int refusals) : IClipboard
    {
        public int Writes { get; private set; }

        public string? Text { get; private set; }

        public Task<ClipboardOutcome> WriteAsync(ClipboardContent content)
        {
            // Pre-incrementing counts every attempt. With refusals = 3, attempts 1–3 return Busy
            // and attempt 4 succeeds.
            if (++Writes <= refusals)
                return Task.FromResult(ClipboardOutcome.Busy);
            // Text is set only on success, so it stays null when every write is refused.
            Text = content.Text;
            return Task.FromResult(ClipboardOutcome.Ok);
        }
    }
}
