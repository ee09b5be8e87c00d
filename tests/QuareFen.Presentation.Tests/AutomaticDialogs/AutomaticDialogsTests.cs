/*
 * Drives the automatic-dialog lock against a fake window, fake time and a scope lifetime, and
 * checks when it is granted, waited for or refused. It grants one flow at a time and holds guest
 * windows while granted. A request can be refused for a cancelled flow, disabled dialogs, a window
 * that cannot present, a busy lock, a shown dialog or an unfinished drag, and a waiting request
 * ends at its timeout, on cancellation or when the lifetime ends. The tests also cover startup
 * prompts shown once per occasion under one lock, the mandatory-or-one-engagement selection policy
 * and startup readiness. Each test reads the log file to check what was written.
 */
using Microsoft.Extensions.Time.Testing;
using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Core.Contracts.Lifetime;
using QuareFen.Presentation.AutomaticDialogs;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.Tests.Dialogs;
using Service = QuareFen.Presentation.AutomaticDialogs.AutomaticDialogs;
using static QuareFen.Presentation.AutomaticDialogs.AutomaticDialogsUnavailableReason;

namespace QuareFen.Presentation.Tests.AutomaticDialogs;

public sealed class AutomaticDialogsTests : IDisposable
{
    /// <summary>
    /// Timeouts only elapse when a test advances this clock.
    /// </summary>
    private readonly FakeTimeProvider time = new();
    /// <summary>
    /// Ending the lifetime stands for the window closing, which ends every pending wait.
    /// </summary>
    private readonly ScopeLifetime lifetime = new();
    /// <summary>
    /// The logger writes into a fresh temporary folder that Dispose removes.
    /// </summary>
    private readonly FileLogger logger = new(Directory.CreateTempSubdirectory().FullName, TimeProvider.System);
    private readonly Window window = new();

    [Fact]
    public async Task AFlowWaitsForTheHolderAndGetsTheLockWhenItIsReleased()
    {
        var dialogs = NewDialogs();
        var first = await Flow(() => dialogs.LockAsync());
        // This request is not awaited, so it stays pending while the first flow holds the lock.
        var second = Flow(() => dialogs.LockAsync(TimeSpan.FromMinutes(1)));
        Assert.True(first.IsGranted);
        Assert.False(second.IsCompleted);

        first.Dispose();
        var granted = await second;

        Assert.True(granted.IsGranted);
        // A granted lock holds the guest windows once and gives them back when disposed.
        Assert.Equal(1, window.HeldGuests);
        granted.Dispose();
        Assert.False(dialogs.IsLocked);
        Assert.Equal(0, window.HeldGuests);
    }

    [Theory]
    [InlineData("cancelled", FlowCancelled)]
    [InlineData("test mode", TestModeOff)]
    [InlineData("cannot present", IndicatorClosed)]
    public async Task ALockIsRefusedWithItsReasonAndTakesNothing(string situation, AutomaticDialogsUnavailableReason reason)
    {
        // Each row changes one condition: a cancelled token, disabled dialogs, or a window that
        // cannot present.
        var dialogs = NewDialogs(dialogsEnabled: situation != "test mode");
        window.CanPresent = situation != "cannot present";

        // The token is already cancelled when the request is made in the "cancelled" row.
        var refused = await dialogs.LockAsync(new CancellationToken(situation == "cancelled"));

        Assert.Equal((false, reason), (refused.IsGranted, refused.Reason));
        Assert.False(dialogs.IsLocked);
        Assert.Equal(0, window.HeldGuests);
    }

    [Fact]
    public async Task ALockIsRefusedToTheFlowThatHoldsItAndOverAShownDialog()
    {
        Service dialogs = null!;
        Task<IAutomaticDialogLock>? overDialog = null;
        // The callback runs while the message box is open: it asks for the lock without waiting,
        // then closes the box so ShowAsync can finish.
        var composition = new DialogComposition((_, host) =>
        {
            overDialog = dialogs.LockAsync(TimeSpan.Zero);
            host.Close();
        });
        dialogs = NewDialogs(composition.Host);
        using (await dialogs.LockAsync())
            Assert.Equal(LockBusy, (await dialogs.LockAsync()).Reason);
        Assert.Contains("same flow already holds", Log());

        await composition.MessageBoxDialog().ShowAsync(MessageBoxContent.Of(MessageBoxText.Ok("t", "m", MessageBoxSeverity.None)));

        // A request made while a dialog was shown is refused as WindowBusy, yet once the box
        // closes a new request is granted.
        Assert.Equal(WindowBusy, (await overDialog!).Reason);
        using var afterDialog = await dialogs.LockAsync(TimeSpan.Zero);
        Assert.True(afterDialog.IsGranted);
    }

    [Fact]
    public async Task AWaitEndsAtTheTimeoutTheFlowsCancellationOrTheWindowsEnd()
    {
        var dialogs = NewDialogs();
        using var holder = await Flow(() => dialogs.LockAsync());
        using var cancellation = new CancellationTokenSource();
        // Each request runs in its own flow, so none of them counts as the holder's flow.
        var timedOut = Flow(() => dialogs.LockAsync(TimeSpan.FromSeconds(5)));
        var cancelled = Flow(() => dialogs.LockAsync(cancellation.Token));
        // A zero timeout does not wait: a held lock is refused straight away.
        Assert.Equal(LockBusy, (await Flow(() => dialogs.LockAsync(TimeSpan.Zero))).Reason);

        // Five seconds only end the 5-second wait; the cancellable wait stays pending until its
        // token is cancelled.
        time.Advance(TimeSpan.FromSeconds(5));
        Assert.Equal(LockBusy, (await timedOut).Reason);
        cancellation.Cancel();
        Assert.Equal(FlowCancelled, (await cancelled).Reason);
        var closed = Flow(() => dialogs.LockAsync());
        // Ending the lifetime ends a wait that has no timeout and no token, and it is refused as
        // IndicatorClosed.
        lifetime.End();
        Assert.Equal(IndicatorClosed, (await closed).Reason);
    }

    [Fact]
    public async Task AFlowHoldsTheLockThroughADragAndIsRefusedWhenTheDragOutlastsItsTimeout()
    {
        // An unfinished gesture task means a drag is under way.
        window.Gesture = new();
        var dialogs = NewDialogs();
        Assert.Equal(GestureInProgress, (await dialogs.LockAsync(TimeSpan.Zero)).Reason);

        var outlasted = Flow(() => dialogs.LockAsync(TimeSpan.FromSeconds(10)));
        // While the drag lasts the waiting flow already holds the lock, so IsLocked is true before
        // anything has been granted.
        Assert.True(dialogs.IsLocked);
        time.Advance(TimeSpan.FromSeconds(10));
        Assert.Equal(GestureInProgress, (await outlasted).Reason);
        // When the drag outlasts the 10-second timeout, the request is refused and the lock is
        // freed.
        Assert.False(dialogs.IsLocked);

        var waiting = Flow(() => dialogs.LockAsync(TimeSpan.FromSeconds(10)));
        // Finishing the gesture lets the pending request through.
        window.Gesture.SetResult();
        using var granted = await waiting;
        Assert.True(granted.IsGranted);
    }

    [Fact]
    public async Task TheDueStartupPromptsAreShownOnceUnderOneLock()
    {
        var dialogs = NewDialogs();
        List<string> shown = [];
        // c0 is critical but fails to show, c1 and e2 are shown, e3 is dropped because only one
        // engagement prompt is shown, and n4 is not due.
        var prompts = Prompts("c0! c1 e2 e3 n4-", [], shown);
        var occasion = new StartupOccasion();
        StartupPrompts ForWindow(StartupOccasion occasion, bool postLoadActions = true) => new(occasion, dialogs, () => prompts,
            new MandatoryAndOneEngagementPolicy(logger), new TestConfiguration(new(postLoadActions, DialogsEnabled: true)), logger);

        await ForWindow(occasion).RunAsync(CancellationToken.None);
        // A second run for the same occasion shows nothing more, and a new occasion with post-load
        // actions off shows nothing at all.
        await ForWindow(occasion).RunAsync(CancellationToken.None);
        await ForWindow(new(), postLoadActions: false).RunAsync(CancellationToken.None);

        // An entry would read "unlocked …" if a prompt had been shown without a granted lock.
        Assert.Equal(["c1", "e2"], shown);
        Assert.Contains("Prompt failed", Log());
        Assert.False(dialogs.IsLocked);
    }

    [Theory]
    [InlineData("c1 e2 m3 c4", "c1 m3", "c1 e2 m3")]
    [InlineData("e1- e2 e3 n4", "e2 n4", "e1- e2 n4")]
    [InlineData("e1? c2", "c2", "e1? c2")]
    [InlineData("e1~ e2", "e2", "e1~ e2")]
    public async Task ThePolicyKeepsTheCriticalPromptsAndEitherTheFirstMandatoryOrOneEngagement(string candidates, string selected, string asked)
    {
        List<string> askedNames = [];

        var due = await new MandatoryAndOneEngagementPolicy(logger).SelectAsync(Prompts(candidates, askedNames, []), CancellationToken.None);

        Assert.Equal(selected, string.Join(' ', due.Cast<Prompt>().Select(prompt => prompt.Name)));
        Assert.Equal(asked, string.Join(' ', askedNames));
    }

    [Fact]
    public async Task StartupIsReadyOnceEveryParticipantSettlesOrTheBoundRunsOut()
    {
        var settling = new Participant();
        // One participant is settled already; the other waits until its task is completed by hand.
        var readiness = new StartupReadiness([settling, new Participant(settled: true)], TimeSpan.FromMinutes(5), logger);
        var first = readiness.WhenReadyAsync(CancellationToken.None);
        var second = readiness.WhenReadyAsync(CancellationToken.None);
        Assert.False(first.IsCompleted);
        settling.Settled.SetResult();
        await Task.WhenAll(first, second);
        // Two concurrent waits ask the settling participant only once.
        Assert.Equal(1, settling.Asked);

        // StartupReadiness takes no TimeProvider; a one-millisecond bound keeps the real wait short.
        await new StartupReadiness([new Participant()], TimeSpan.FromMilliseconds(1), logger).WhenReadyAsync(CancellationToken.None);
        // The log names the participant's type after the bound runs out.
        Assert.Matches("Not settled within .* s: Participant\\.", Log());
    }

    public void Dispose() => Directory.Delete(logger.Folder, recursive: true);

    private string Log() => File.ReadAllText(logger.FilePath);

    /// <summary>
    /// By default the host has no dialogs and both post-load actions and dialogs are on; the fake
    /// window is attached after construction.
    /// </summary>
    private Service NewDialogs(DialogHost? host = null, bool dialogsEnabled = true) =>
        new(new AutomaticDialogMutex(), host ?? new DialogHost([]),
            new TestConfiguration(new(PostLoadActionsEnabled: true, dialogsEnabled)), time, lifetime, logger) { Window = window };

    /// <summary>Asks in a flow of its own, as a separate async caller does.</summary>
    private static async Task<IAutomaticDialogLock> Flow(Func<Task<IAutomaticDialogLock>> request) => await request();

    private static IReadOnlyList<IStartupPrompt> Prompts(string names, List<string> asked, List<string> shown) =>
        [.. names.Split(' ').Select(name => new Prompt(name, asked, shown))];

    private sealed class Window : IAutomaticDialogWindow
    {
        /// <summary>
        /// The constructor completes the gesture, so by default no drag is under way; a test
        /// assigns a new, unfinished source to start one.
        /// </summary>
        public Window() => Gesture.SetResult();
        public TaskCompletionSource Gesture { get; set; } = new();
        public Task WhenGestureEnds => Gesture.Task;
        public bool CanPresent { get; set; } = true;
        public bool IsBusy => false;
        public int HeldGuests { get; private set; }

        /// <summary>
        /// Counts outstanding holds; disposing the returned release gives one back.
        /// </summary>
        public IDisposable HoldGuestWindows()
        {
            HeldGuests++;
            return new Release(() => HeldGuests--);
        }
    }

    private sealed class Release(Action release) : IDisposable
    {
        public void Dispose() => release();
    }

    /// <summary>
    /// Its kind is the first letter's (none, critical, mandatory, engagement); a trailing "-" makes
    /// it not due, "?" makes deciding fail, "~" makes deciding time out, "!" makes showing fail.
    /// </summary>
    private sealed class Prompt(string name, List<string> asked, List<string> shown) : IStartupPrompt
    {
        public string Name => name;
        /// <summary>
        /// The first letter's position in "ncme" gives the kind's value.
        /// </summary>
        public StartupPromptKind Kind => (StartupPromptKind)"ncme".IndexOf(name[0]);

        public Task<bool> IsDueAsync(CancellationToken cancellation)
        {
            asked.Add(name);
            // The failures are thrown from the call itself, not returned in a faulted task.
            return name.EndsWith('?') ? throw new InvalidOperationException()
                : name.EndsWith('~') ? throw new TaskCanceledException() : Task.FromResult(!name.EndsWith('-'));
        }

        public Task ShowAsync(IAutomaticDialogLock dialogLock, CancellationToken cancellation)
        {
            // The "unlocked " prefix lets an assertion on the shown list also prove that the lock
            // was granted.
            shown.Add(name.EndsWith('!') ? throw new InvalidOperationException() : dialogLock.IsGranted ? name : "unlocked " + name);
            return Task.CompletedTask;
        }
    }

    private sealed class Participant(bool settled = false) : ISettlingStartup
    {
        public TaskCompletionSource Settled { get; } = new();
        public int Asked { get; private set; }

        public Task WhenSettledAsync(CancellationToken cancellation)
        {
            Asked++;
            // An unsettled participant stays pending until Settled is completed; Asked counts
            // every call.
            return settled ? Task.CompletedTask : Settled.Task;
        }
    }
}
