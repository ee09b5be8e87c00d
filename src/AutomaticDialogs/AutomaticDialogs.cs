using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Core.Contracts.Lifetime;
using QuareFen.Presentation.Dialogs;
using System.Runtime.CompilerServices;

namespace QuareFen.Presentation.AutomaticDialogs;
#pragma warning disable WMC10004

/// <summary>
/// The <c>IAutomaticDialogs</c> service: validates the test mode and hands out
/// <see cref="IAutomaticDialogLock"/> to flows as those flows ask.
/// </summary>
public sealed class AutomaticDialogs : IAutomaticDialogs
{
	/// <summary>
	/// Past this wait a still-waiting flow is warned about in the log once; the wait itself goes on
	/// until the timeout.
	/// </summary>
	private static readonly TimeSpan LongWait = TimeSpan.FromSeconds(30);

	private readonly AutomaticDialogMutex mutex;
	private readonly DialogHost host;
	private readonly ITestConfiguration testConfiguration;
	private readonly TimeProvider timeProvider;
	private readonly ILogger logger;
	/// <summary>
	/// Taken once at construction, so every lock request sees the same end of the window's scope.
	/// </summary>
	private readonly CancellationToken windowEnded;

	public AutomaticDialogs
	(
		AutomaticDialogMutex mutex,
		DialogHost host,
		ITestConfiguration testConfiguration,
		TimeProvider timeProvider,
		IScopeLifetime scopeLifetime,
		ILogger logger
	)
	{
		ArgumentNullException.ThrowIfNull(mutex);
		ArgumentNullException.ThrowIfNull(host);
		ArgumentNullException.ThrowIfNull(testConfiguration);
		ArgumentNullException.ThrowIfNull(timeProvider);
		ArgumentNullException.ThrowIfNull(scopeLifetime);
		ArgumentNullException.ThrowIfNull(logger);
		this.mutex = mutex;
		this.host = host;
		this.testConfiguration = testConfiguration;
		this.timeProvider = timeProvider;
		this.windowEnded = scopeLifetime.Ended;
		this.logger = logger;
	}

	/// <inheritdoc/>
	public IAutomaticDialogWindow Window { get; set; }

	/// <inheritdoc/>
	public bool IsLocked
		=> this.mutex.IsLocked;

	/// <inheritdoc/>
	public Task<IAutomaticDialogLock> LockAsync
	(
		CancellationToken cancellation = default,
		[CallerMemberName] string flowName = null
	)
		=> this.LockAsync(timeout: Timeout.InfiniteTimeSpan, cancellation, flowName);

	/// <inheritdoc/>
	public Task<IAutomaticDialogLock> LockAsync
	(
		TimeSpan timeout,
		CancellationToken cancellation = default,
		[CallerMemberName] string flowName = null
	)
	{
		// Same range as CancellationTokenSource accepts for a delay: 0 to Int32.MaxValue ms, or -1
		// ms for infinite.
		if ((timeout != Timeout.InfiniteTimeSpan) && (timeout < TimeSpan.Zero || timeout.TotalMilliseconds > int.MaxValue))
		{
			throw new ArgumentOutOfRangeException
			(
				nameof(timeout),
				timeout,
				"The timeout is zero or more milliseconds up to Int32.MaxValue, or Timeout.InfiniteTimeSpan."
			);
		}
		var window = this.Window ?? throw new InvalidOperationException
		(
			"These automatic dialogs carry no window; the window installs it when it is built."
		);
		// An already cancelled flow is refused, not thrown at, so callers only have to check
		// IsGranted.
		if (cancellation.IsCancellationRequested)
		{
			return this.Refuse(AutomaticDialogsUnavailableReason.FlowCancelled, flowName);
		}
		if (!this.testConfiguration.AutomationTestMode.DialogsEnabled)
		{
			return this.Refuse(AutomaticDialogsUnavailableReason.TestModeOff, flowName);
		}

		// HoldingFlow is async-local, so this only catches the same logical flow asking twice, not
		// another flow.
		if (this.mutex.IsHeldBy(AutomaticDialogMutex.HoldingFlow.Value))
		{
			// Taking the lock again from the flow that holds it would only wait on itself.
			this.logger.LogWarn
			(
				$"Automatic dialog flow {flowName} asked for the lock while the same flow already holds the lock; pass the lock down instead of taking it again"
			);
			return this.Refuse(AutomaticDialogsUnavailableReason.LockBusy, flowName);
		}

		// Sampled once here; WaitForTurnAsync re-reads the task because a new drag may start
		// later.
		var dragInProgress = !window.WhenGestureEnds.IsCompleted;

		// A zero timeout cannot wait for the drag to end.
		if (timeout == TimeSpan.Zero && dragInProgress)
		{
			return this.Refuse(AutomaticDialogsUnavailableReason.GestureInProgress, flowName);
		}

		AutomaticDialogLock requested = new(this.mutex, flowName);

		// Free, claimed in one atomic step. While a drag is in progress the flow keeps the lock and
		// waits for the drag to end.
		if (this.mutex.TryTake(requested))
		{
			// If the window has already ended, waiting is pointless and Admit refuses at once with
			// IndicatorClosed.
			bool heldUntilGestureEnd = dragInProgress && !this.windowEnded.IsCancellationRequested;
			if (heldUntilGestureEnd)
			{
				// Set before waiting so nested calls from this flow see the lock as theirs even
				// while the drag goes on.
				AutomaticDialogMutex.HoldingFlow.Value = requested;
				return this.WaitAsync(requested, true, window, timeout, cancellation, flowName);
			}

			var grant = this.Admit(requested, window, flowName);
			if (grant.IsGranted)
			{
				// Only a granted lock is recorded; Admit released the mutex on refusal.
				AutomaticDialogMutex.HoldingFlow.Value = requested;
			}

			return Task.FromResult(grant);
		}

		if (timeout == TimeSpan.Zero)
		{
			return this.Refuse(AutomaticDialogsUnavailableReason.LockBusy, flowName);
		}

		// The window has closed: there is nothing to wait for.
		if (this.windowEnded.IsCancellationRequested)
		{
			return this.Refuse(AutomaticDialogsUnavailableReason.IndicatorClosed, flowName);
		}

		// Set even before the lock is taken, so a re-entrant request from this flow during the
		// wait is refused instead of queuing behind itself.
		AutomaticDialogMutex.HoldingFlow.Value = requested;

		// The mutex is held by another flow: wait for it, up to the timeout.
		var holder = (this.mutex.Holder as AutomaticDialogLock)?.FlowName ?? "a flow that waited for it";
		var patience = timeout == Timeout.InfiniteTimeSpan ? "as long as it takes" : $"up to {timeout}";
		this.logger.LogInfo
		(
			$"Automatic dialog flow {flowName} waits for the lock, held by {holder}, {patience}."
		);
		return this.WaitAsync(requested, false, window, timeout, cancellation, flowName);
	}

	/// <summary>
	/// Waits for the lock, warning in the log once the wait has lasted <see cref="LongWait"/>.
	/// </summary>
	private async Task<IAutomaticDialogLock> WaitAsync
	(
		AutomaticDialogLock requested,
		bool taken,
		IAutomaticDialogWindow window,
		TimeSpan timeout,
		CancellationToken cancellation,
		string flowName
	)
	{
		// An infinite wait still gets a source so the linked token below can always include it.
		using var timedOut = timeout == Timeout.InfiniteTimeSpan
			? new CancellationTokenSource()
			: new CancellationTokenSource(timeout, this.timeProvider);
		using var ended = CancellationTokenSource.CreateLinkedTokenSource(cancellation, this.windowEnded, timedOut.Token);
		var waiting = this.WaitForTurnAsync(requested, taken, window, ended.Token, flowName);
		// One-shot timer: period infinite, so at most one warning per wait.
		using var longWait = this.timeProvider.CreateTimer(_ => this.WarnOfLongWait(waiting, requested, flowName), null,
			LongWait, Timeout.InfiniteTimeSpan);
		try
		{
			await waiting;
		}
		catch (OperationCanceledException) when (ended.IsCancellationRequested)
		{
			// If the lock was taken before the wait ended, give it back.
			var granted = this.mutex.IsHeldBy(requested);
			// The lock may be held here if it was taken but the drag had not ended when the wait
			// was cut off.
			if (granted)
			{
				this.mutex.Release(requested);
			}

			// Order matters: the caller's cancellation wins over the window closing, which wins
			// over the timeout. A timeout while holding the lock means the drag outlasted it;
			// otherwise the lock stayed busy.
			var reason = cancellation.IsCancellationRequested ? AutomaticDialogsUnavailableReason.FlowCancelled
				: this.windowEnded.IsCancellationRequested ? AutomaticDialogsUnavailableReason.IndicatorClosed
				: granted ? AutomaticDialogsUnavailableReason.GestureInProgress
				: AutomaticDialogsUnavailableReason.LockBusy;
			return this.Refused(reason, flowName);
		}
		catch
		{
			// Releasing is keyed by the requested lock, so any failure, taken or not, leaves the
			// mutex as another flow holds it.
			this.mutex.Release(requested);
			throw;
		}

		// The window may have closed or become busy during the wait, so admission is checked
		// again.
		return this.Admit(requested, window, flowName);
	}

	/// <summary>
	/// Waits until the lock is taken, then until the window's gesture has ended.
	/// </summary>
	private async Task WaitForTurnAsync
	(
		AutomaticDialogLock requested,
		bool taken,
		IAutomaticDialogWindow window,
		CancellationToken ended,
		string flowName
	)
	{
		if (!taken)
		{
			await this.mutex.TakeAsync(requested, ended).ConfigureAwait(true);
		}

		// A new gesture may start before the awaited one ends; wait until the current one is over.
		var gestureEnds = window.WhenGestureEnds;
		if (!gestureEnds.IsCompleted)
		{
			this.logger.LogInfo
			(
				$"Automatic dialog flow {flowName} holds the lock and waits for the user's drag to end."
			);
			while (!gestureEnds.IsCompleted)
			{
				// SuppressThrowing plus the explicit check below turns a cancelled wait into one
				// OperationCanceledException from ended, which WaitAsync filters on.
				await gestureEnds.WaitAsync(ended).ConfigureAwait
				(
					ConfigureAwaitOptions.ContinueOnCapturedContext | ConfigureAwaitOptions.SuppressThrowing
				);
				ended.ThrowIfCancellationRequested();
				gestureEnds = window.WhenGestureEnds;
			}
		}
	}

	/// <summary>
	/// Warns in the log that a flow is still waiting, either for the lock or for the drag to end.
	/// </summary>
	private void WarnOfLongWait(Task waiting, AutomaticDialogLock requested, string flowName)
	{
		// The timer may fire just as the wait finishes; a finished wait logs nothing.
		if (waiting.IsCompleted)
		{
			return;
		}

		if (this.mutex.IsHeldBy(requested))
		{
			this.logger.LogWarn
			(
				$"Automatic dialog flow {flowName} has waited {LongWait.TotalSeconds:0} s in all and holds the lock, waiting for the user's drag to end."
			);
			return;
		}

		var holder = (this.mutex.Holder as AutomaticDialogLock)?.FlowName;
		var sameFlow = holder is not null && holder == flowName
			? " - the same flow, so most likely waiting on itself: pass the lock down instead of asking again"
			: string.Empty;
		this.logger.LogWarn
		(
			$"Automatic dialog flow {flowName} has waited {LongWait.TotalSeconds:0} s for the lock, held by {holder ?? "a flow that waited for it"}{sameFlow}."
		);
	}

	private IAutomaticDialogLock Admit
	(
		AutomaticDialogLock taken,
		IAutomaticDialogWindow window,
		string flowName
	)
	{
		// A closed scope or a window that cannot present counts as closed; a busy window or any
		// open dialog in the host counts as busy.
		var unavailable = this.windowEnded.IsCancellationRequested || !window.CanPresent
			? AutomaticDialogsUnavailableReason.IndicatorClosed
			: window.IsBusy || this.host.Chain.OpenDialogs > 0
				? AutomaticDialogsUnavailableReason.WindowBusy
				: (AutomaticDialogsUnavailableReason?)null;
		if (unavailable is { } reason)
		{
			// A refused admission gives the lock straight back so the next waiting flow can go on.
			this.mutex.Release(taken);
			return this.Refused(reason, flowName);
		}

		// The guest windows stay held until the lock is released.
		taken.HoldGuestsUntilReleased(window.HoldGuestWindows());
		return taken;
	}

	private Task<IAutomaticDialogLock> Refuse(AutomaticDialogsUnavailableReason reason, string flowName)
		=> Task.FromResult(this.Refused(reason, flowName));

	private IAutomaticDialogLock Refused(AutomaticDialogsUnavailableReason reason, string flowName)
	{
		this.logger.LogInfo($"Automatic dialog flow {flowName} not shown: {reason}.");
		return new RefusedAutomaticDialogLock(reason);
	}
}
