/*
 * Drives SendDiagnosticLogsViewModel over a real IssueReportService, which posts to a
 * SupportReportReceiver that writes what it receives into an inbox folder. Each test instance owns
 * a root folder holding the logs, seeded with one "started" line, the work folder where packages
 * are built, the inbox and the picker's copies. The fake clock never moves unless a test advances
 * it, and one throttle is shared by every dialog a test makes, so a second send in the same test
 * is held back. Async tests run through OnOneThread, which keeps the dialog's posted continuations
 * on the test thread and in order.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using Microsoft.Extensions.Time.Testing;
using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.IssueReporting;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.IssueReporting;
using QuareFen.Stubs.IssueReporting;

namespace QuareFen.Presentation.Tests.IssueReporting;

/// <summary>
/// The diagnostic logs dialog over the real service, posting to the support server's stand-in.
/// </summary>
public sealed class IssueReportTests : IDisposable
{
    /// <summary>
    /// A new GUID per test instance keeps parallel or leftover runs from sharing folders.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "qf-issue-" + Guid.NewGuid().ToString("N"));
    private readonly FakeTimeProvider time = new();
    private readonly HttpClient http = new();
    private readonly SupportReportReceiver receiver;
    private readonly IssueReportThrottle throttle;
    private readonly Picker picker;

    public IssueReportTests()
    {
        // This single line is what AssertHoldsReport finds as "INFO started" in every package's
        // log.
        new FileLogger(Logs, time).LogInfo("started");
        receiver = new SupportReportReceiver(Inbox);
        // Built once per test and passed to every NewDialog, so the throttle remembers earlier
        // sends within the same test.
        throttle = new IssueReportThrottle(time);
        picker = new Picker(Path.Combine(root, "copies"));
    }

    private string Logs => Path.Combine(root, "logs");

    private string Work => Path.Combine(root, "work");

    private string Inbox => Path.Combine(root, "inbox");

    [Fact]
    public void SendingDeliversTheLogsAndTheDocumentAndKeepsACopy() => OnOneThread(async () =>
    {
        using var dialog = NewDialog();
        // Edge spaces and the leading # are accepted; the six digits reach the receiver as
        // case=012345.
        dialog.SupportCaseNumber = " #012345 ";

        await dialog.SendCommand.ExecuteAsync(null);

        Assert.Equal(IssueReportState.Sent, dialog.State);
        Assert.Equal((100, IssueReportPhase.Package, IssueReportStep.Sending), (dialog.ProgressPercent, dialog.Phase, dialog.Step));
        // The receiver numbers deliveries from 1, so the first report is 1.zip with its 1.txt
        // beside it.
        AssertHoldsReport(Path.Combine(Inbox, "1.zip"));
        Assert.Contains("case=012345", File.ReadAllLines(Path.Combine(Inbox, "1.txt")));
        // After a send the dialog keeps a copy in the picker's sent-copy folder, and that copy
        // holds the same report.
        Assert.Equal(picker.SentCopyFolder, Path.GetDirectoryName(dialog.SavedFile));
        AssertHoldsReport(dialog.SavedFile!);
        dialog.ShowFileCommand.Execute(null);
        // ShowFile was given the saved copy's path.
        Assert.Equal(dialog.SavedFile, picker.Shown);
    });

    [Fact]
    public void SavingWritesTheChosenFile() => OnOneThread(async () =>
    {
        using var dialog = NewDialog();
        Assert.True(dialog.CanSaveToFile);

        // The user cancels the picker: nothing happens.
        await dialog.SaveToFileCommand.ExecuteAsync(null);
        // Chosen is still unset here, so the picker answers null and the dialog stays Editing.
        Assert.Equal(IssueReportState.Editing, dialog.State);

        picker.Chosen = Path.Combine(root, "saved", "report.zip");
        await dialog.SaveToFileCommand.ExecuteAsync(null);

        Assert.Equal(IssueReportState.Saved, dialog.State);
        Assert.Equal(picker.Chosen, dialog.SavedFile);
        // A save runs to 100 percent on the Saving step.
        Assert.Equal((100, IssueReportStep.Saving), (dialog.ProgressPercent, dialog.Step));
        AssertHoldsReport(picker.Chosen);
        Assert.Empty(Directory.GetFiles(Inbox));
    });

    [Fact]
    public void SavingWhereNoFileCanBeWrittenFailsAndAnotherLocationMayBeChosen() => OnOneThread(async () =>
    {
        using var dialog = NewDialog();
        // A plain file sits where the chosen folder should be, so writing report.zip under it must
        // fail.
        string file = Path.Combine(root, "file");
        File.WriteAllText(file, "not a folder");
        picker.Chosen = Path.Combine(file, "report.zip");

        await dialog.SaveToFileCommand.ExecuteAsync(null);

        Assert.Equal(IssueReportState.SaveFailed, dialog.State);
        Assert.True(dialog.CanChooseAnotherLocation);
        // The failed save leaves exactly one package in Work.
        string package = Assert.Single(Directory.GetFiles(Work));

        picker.Chosen = Path.Combine(root, "report.zip");
        await dialog.SaveToFileCommand.ExecuteAsync(null);

        Assert.Equal(IssueReportState.Saved, dialog.State);
        // The second save reuses the package kept from the failed one instead of building another.
        Assert.Equal(package, Assert.Single(Directory.GetFiles(Work)));
    });

    [Fact]
    public void AFailedSendKeepsThePackageForRetry() => OnOneThread(async () =>
    {
        using var dialog = NewDialog();
        // The switch takes effect only because NewDialog offers test controls by default.
        dialog.SimulateSendFailure = true;

        await dialog.SendCommand.ExecuteAsync(null);

        Assert.Equal(IssueReportState.SendFailed, dialog.State);
        Assert.True(dialog.CanRetry);
        Assert.True(dialog.CanSaveToFile);
        Assert.Empty(Directory.GetFiles(Inbox));
        // The failed send leaves the package in Work and nothing in the inbox.
        string package = Assert.Single(Directory.GetFiles(Work));

        dialog.SimulateSendFailure = false;
        await dialog.RetryCommand.ExecuteAsync(null);

        Assert.Equal(IssueReportState.Sent, dialog.State);
        // The retry sends the kept package; Work still holds that same file.
        Assert.Equal(package, Assert.Single(Directory.GetFiles(Work)));
        AssertHoldsReport(Path.Combine(Inbox, "1.zip"));
    });

    [Fact]
    public void ASendPastTheLimitIsThrottledUnlessTheLimitIsIgnored() => OnOneThread(async () =>
    {
        using var first = NewDialog();
        // The clock never advances, so the throttle still blocks when the second dialog sends.
        await first.SendCommand.ExecuteAsync(null);
        using var second = NewDialog();

        await second.SendCommand.ExecuteAsync(null);

        Assert.Equal(IssueReportState.SendThrottled, second.State);
        Assert.True(second.CanSaveToFile);
        // Only the first dialog's report reached the inbox.
        Assert.Single(Directory.GetFiles(Inbox, "*.zip"));

        using var third = NewDialog();
        // Ignoring the limit lets this send through the shared throttle.
        third.IgnoreSendLimit = true;
        await third.SendCommand.ExecuteAsync(null);

        Assert.Equal(IssueReportState.Sent, third.State);
        Assert.Equal(2, Directory.GetFiles(Inbox, "*.zip").Length);
    });

    [Fact]
    public void TheSimulationSwitchesActOnlyWhenOffered() => OnOneThread(async () =>
    {
        // With the controls not offered, the failure switch is ignored and the send succeeds.
        using var first = NewDialog(offered: false);
        first.SimulateSendFailure = true;
        await first.SendCommand.ExecuteAsync(null);
        Assert.Equal(IssueReportState.Sent, first.State);

        using var second = NewDialog(offered: false);
        second.IgnoreSendLimit = true;
        await second.SendCommand.ExecuteAsync(null);
        // The limit switch is ignored too, so the first send in this test throttles the second.
        Assert.Equal(IssueReportState.SendThrottled, second.State);
    });

    [Fact]
    public void CancelWhileSendingReturnsToEditingAndDiscardsThePackage() => OnOneThread(async () =>
    {
        using var dialog = NewDialog();
        dialog.SimulateSlowSending = true;
        // The handler is attached before the send starts so the step change cannot be missed.
        Task sending = StepReached(dialog, IssueReportStep.Sending);

        Task send = dialog.SendCommand.ExecuteAsync(null);
        await sending;
        Assert.Equal(IssueReportState.Working, dialog.State);
        // While the slowed send runs, the package sits in Work.
        Assert.Single(Directory.GetFiles(Work));
        dialog.CancelCommand.Execute(null);
        await send;

        Assert.Equal(IssueReportState.Editing, dialog.State);
        // Cancelling deletes the package and delivers nothing.
        Assert.Empty(Directory.GetFiles(Work));
        Assert.Empty(Directory.GetFiles(Inbox));
    });

    [Fact]
    public void DisposingTheDialogMidRunDiscardsThePackage() => OnOneThread(async () =>
    {
        var dialog = NewDialog();
        dialog.SimulateSendFailure = true;
        await dialog.SendCommand.ExecuteAsync(null);
        dialog.SimulateSendFailure = false;
        dialog.SimulateSlowSending = true;

        // The package is held already, so the retry goes straight on to the slowed send.
        Task retry = dialog.RetryCommand.ExecuteAsync(null);
        // The state is already Working when the command hands back its task, before any send
        // finishes.
        Assert.Equal(IssueReportState.Working, dialog.State);
        Assert.Single(Directory.GetFiles(Work));
        // Disposing during the slowed retry must still remove the package, and nothing reaches the
        // inbox.
        dialog.Dispose();
        await retry;

        Assert.Empty(Directory.GetFiles(Work));
        Assert.Empty(Directory.GetFiles(Inbox));
    });

    /// <summary>
    /// Blank input means no case and may be sent; edge spaces and # are stripped; five digits, or
    /// six digits from another script, are refused with a warning.
    /// </summary>
    [Theory]
    [InlineData("  ", true, false)]
    [InlineData(" #012345 ", true, false)]
    [InlineData("#12345", false, true)]
    [InlineData("٠١٢٣٤٥", false, true)]
    public void TheSupportCaseFieldTakesSixDigitsOrNothing(string typed, bool canSend, bool warns)
    {
        using var dialog = NewDialog();

        dialog.SupportCaseNumber = typed;

        Assert.Equal((canSend, warns), (dialog.CanSend, dialog.HasSupportCaseWarning));
        // The command's CanExecute follows CanSend.
        Assert.Equal(canSend, dialog.SendCommand.CanExecute(null));
    }

    [Fact]
    public void TheThrottleAllowsOneReportAnInterval()
    {
        Assert.True(throttle.AllowsSending);

        throttle.RecordSent();
        // One tick short of Interval after the recorded send, sending is still held back; at
        // exactly Interval it is allowed again.
        time.Advance(IssueReportThrottle.Interval - TimeSpan.FromTicks(1));
        Assert.False(throttle.AllowsSending);

        time.Advance(TimeSpan.FromTicks(1));
        Assert.True(throttle.AllowsSending);
    }

    public void Dispose()
    {
        // The receiver and the HttpClient are disposed before the root folder they used is
        // deleted.
        receiver.Dispose();
        http.Dispose();
        Directory.Delete(root, recursive: true);
    }

    /// <summary>Composes the dialog as the program does: hooks shared by the dialog and the service.</summary>
    private SendDiagnosticLogsViewModel NewDialog(bool offered = true)
    {
        var hooks = new IssueReportTestHooks(new TestConfiguration(AutomationTestMode.Off, OffersTestControls: offered));
        // The service reads Logs, builds packages in Work and posts to the receiver's address,
        // using the shared HttpClient and the test clock.
        var service = new IssueReportService(Logs, Work, receiver.Address, http, hooks, time);
        var request = new IssueReportRequest(
            IssueReportEntryPoint.HelpMenu,
            "Plan.txt",
            (destination, token) => destination.WriteAsync("the plan"u8.ToArray(), token).AsTask(),
            "reporter@example.org");
        // The session's host has no registrations; it is there only so the dialog has a session to
        // close.
        var session = new DialogSession(new DialogHost([]));
        return new SendDiagnosticLogsViewModel(request, service, picker, hooks, throttle, session);
    }

    private static void AssertHoldsReport(string zip)
    {
        using ZipArchive archive = ZipFile.OpenRead(zip);
        // The log entry must contain the seeded line, and the document entry must match the
        // written bytes exactly.
        using (var log = new StreamReader(archive.GetEntry("log.txt")!.Open()))
        {
            Assert.Contains("INFO started", log.ReadToEnd());
        }

        using var document = new StreamReader(archive.GetEntry("document/Plan.txt")!.Open());
        Assert.Equal("the plan", document.ReadToEnd());
    }

    private static Task StepReached(IssueReportViewModel dialog, IssueReportStep step)
    {
        // With continuations run asynchronously, code awaiting the task does not run inside the
        // dialog's PropertyChanged handler.
        var reached = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        dialog.PropertyChanged += (_, e) =>
        {
            // TrySetResult is used because the step can be reached more than once, and a second
            // SetResult would throw.
            if (e.PropertyName == nameof(dialog.Step) && dialog.Step == step)
            {
                reached.TrySetResult();
            }
        };
        return reached.Task;
    }

    /// <summary>
    /// Runs <paramref name="body"/> on this thread as a window's thread would, so the progress the
    /// dialog is told reaches it, in order, before the run it belongs to ends.
    /// </summary>
    internal static void OnOneThread(Func<Task> body)
    {
        SynchronizationContext? previous = SynchronizationContext.Current;
        var context = new QueueContext();
        SynchronizationContext.SetSynchronizationContext(context);
        try
        {
            // The body starts on this thread; each of its awaits posts its continuation to the
            // queue instead of the thread pool.
            Task task = body();
            // The default scheduler runs this continuation off the queue that it ends, so the loop
            // below stops once the body's task completes.
            task.ContinueWith(_ => context.Queue.CompleteAdding(), TaskScheduler.Default);
            // The enumeration blocks until a callback arrives or adding is complete, running
            // callbacks one at a time in posting order.
            foreach ((SendOrPostCallback callback, object? state) in context.Queue.GetConsumingEnumerable())
            {
                callback(state);
            }

            // GetResult rethrows the body's own exception rather than an AggregateException, so
            // assertion failures show as they are.
            task.GetAwaiter().GetResult();
        }
        finally
        {
            // The earlier context is put back even when the body throws.
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    private sealed class QueueContext : SynchronizationContext
    {
        public BlockingCollection<(SendOrPostCallback, object?)> Queue { get; } = [];

        /// <summary>
        /// Posting queues the callback for OnOneThread's loop instead of running it at once.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) => Queue.Add((d, state));
    }

    /// <summary>The window's picker: answers with <see cref="Chosen"/> and remembers the file shown.</summary>
    private sealed class Picker(string sentCopyFolder) : IIssueReportFilePicker
    {
        public string? Chosen { get; set; }

        public string? Shown { get; private set; }

        public string SentCopyFolder { get; } = sentCopyFolder;

        /// <summary>
        /// With Chosen unset this returns null, which the dialog takes as a cancelled choice.
        /// </summary>
        public Task<string> PickFileAsync(IssueReport report, IssueReportPackage collected) => Task.FromResult(Chosen!);

        public void ShowFile(string path) => Shown = path;
    }
}
