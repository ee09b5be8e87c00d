namespace QuareFen.Threading.Tasks;

/// <summary>
/// Runs one operation at a time: beginning a new one cancels the one running.
/// </summary>
public sealed class CancelAndRestartOperation
{
    private readonly object gate = new();
    private CancellationTokenSource? current;

    /// <summary>Whether an operation is running.</summary>
    public bool Processing
    {
        get
        {
            lock (gate)
                return current is not null;
        }
    }

    /// <summary>Cancels the running operation and begins a new one.</summary>
    /// <returns>The new operation's source, to be handed to <see cref="EndOperation"/>.</returns>
    public CancellationTokenSource BeginOperation()
    {
        // The new one is current before the old one is cancelled, so an old one that ends as it is
        // cancelled does not end processing.
        var next = new CancellationTokenSource();
        CancellationTokenSource? previous;
        lock (gate)
        {
            previous = current;
            current = next;
        }

        previous?.Cancel();
        return next;
    }

    /// <summary>
    /// Ends an operation. Only ending the current one ends processing; a cancelled, older one
    /// changes nothing.
    /// </summary>
    public void EndOperation(CancellationTokenSource cancellationTokenSource)
    {
        ArgumentNullException.ThrowIfNull(cancellationTokenSource);
        lock (gate)
        {
            if (current == cancellationTokenSource)
                current = null;
        }
    }
}
