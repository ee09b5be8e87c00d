using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// Holds the one automatic dialog flow the app runs at a time.
/// </summary>
public sealed class AutomaticDialogMutex
{
    /// <summary>
    /// The automatic dialog flow the current execution context runs inside.
    /// </summary>
    internal static readonly AsyncLocal<object?> HoldingFlow = new();

    private readonly SemaphoreSlim semaphore = new(1, 1);
    private object? holder;

    /// <summary>Gets a value indicating whether a flow holds the mutex.</summary>
    public bool IsLocked => this.semaphore.CurrentCount == 0;

    /// <summary>
    /// Gets what currently holds the mutex — <see langword="null"/> when the mutex is free.
    /// Read volatilely, so a release made on another thread is observed.
    /// </summary>
    internal object? Holder => Volatile.Read(in this.holder);

    /// <summary>
    /// Gets a value indicating whether <paramref name="candidate"/> holds the mutex right now.
    /// </summary>
    /// <param name="candidate">What would hold the mutex if the call said yes.</param>
    /// <returns>True when the mutex is locked by exactly that object.</returns>
    internal bool IsHeldBy(object? candidate) => candidate is not null && this.Holder == candidate;

    /// <summary>Acquires the mutex for <paramref name="newHolder"/> when it is free.</summary>
    /// <param name="newHolder">The flow that will release the grant when it ends.</param>
    /// <returns>True when the lock is granted.</returns>
    internal bool TryTake(object newHolder)
    {
        // A zero timeout makes this a non-blocking try: it fails at once while another flow holds
        // the count.
        if (!this.semaphore.Wait(0))
        {
            return false;
        }

        // The holder is written only after the count is taken, so Holder is never set while the
        // mutex is free.
        Volatile.Write(ref this.holder, newHolder);
        return true;
    }

    /// <summary>Waits for the mutex and acquires it for <paramref name="newHolder"/>.</summary>
    /// <param name="newHolder">The flow that will release the grant when it ends.</param>
    /// <param name="cancellation">Gives up the wait when triggered.</param>
    /// <returns>A task the lock is granted through, or that the wait was cancelled with.</returns>
    internal async Task TakeAsync(object newHolder, CancellationToken cancellation)
    {
        // The wait throws on cancellation before the holder is written, so a cancelled wait leaves
        // the holder untouched.
        await this.semaphore.WaitAsync(cancellation).ConfigureAwait(true);
        Volatile.Write(ref this.holder, newHolder);
    }

    /// <summary>
    /// Releases the mutex a flow was granted, but only the flow that was — a lock held by
    /// something else frees nothing.
    /// </summary>
    /// <param name="currentHolder">The flow the lock was granted to.</param>
    internal void Release(object? currentHolder)
    {
        // Atomically, so only the current holder clears the holder and frees the count.
        if (Interlocked.CompareExchange(ref this.holder, null, currentHolder) == currentHolder)
        {
            // Only reached when the holder matched, so a double or foreign release never frees the
            // count twice.
            this.semaphore.Release();
        }
    }
}

/// <summary>
/// The lock one automatic dialog flow holds while it runs; disposing it releases the
/// mutex and whatever the flow holds along with it.
/// </summary>
internal sealed class AutomaticDialogLock : IAutomaticDialogLock
{
    private readonly AutomaticDialogMutex mutex;
    private IDisposable? guestHold;
    private bool isDisposed;

    internal AutomaticDialogLock(AutomaticDialogMutex mutex, string flowName)
    {
        ArgumentNullException.ThrowIfNull(mutex);
        this.mutex = mutex;
        this.FlowName = flowName;
    }

    /// <summary>
    /// Gets the automatic dialog flow's name, recorded at acquisition.
    /// </summary>
    internal string FlowName { get; }

    /// <inheritdoc/>
    public bool IsGranted => true;

    /// <inheritdoc/>
    public AutomaticDialogsUnavailableReason? Reason => null;

    /// <summary>
    /// Keeps <paramref name="hold"/> until the lock is disposed, then disposes it too.
    /// </summary>
    /// <param name="hold">What the flow holds along with the lock — never <see langword="null"/>.</param>
    internal void HoldGuestsUntilReleased(IDisposable hold)
    {
        ArgumentNullException.ThrowIfNull(hold);
        this.guestHold = hold;
    }

    /// <summary>Releases the mutex when the flow still holds it — the flow disposes its own lock at the end.</summary>
    public void Dispose()
    {
        // Dispose runs its steps once; a second call returns without releasing again.
        if (this.isDisposed)
        {
            return;
        }

        this.isDisposed = true;
        // Release compares against this lock, so disposing a lock that no longer holds the mutex
        // frees nothing.
        this.mutex.Release(this);

        // Cleared only when this lock is the flow recorded for the current execution context, so
        // another flow's entry is left alone.
        if (AutomaticDialogMutex.HoldingFlow.Value == this)
        {
            AutomaticDialogMutex.HoldingFlow.Value = null;
        }

        // Guests are freed after the mutex, and set to null so a later hold is not disposed twice.
        this.guestHold?.Dispose();
        this.guestHold = null;
    }
}
