namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Runs work on the synchronization context it was made on; where the thread had none, on the
/// thread pool.
/// </summary>
public sealed class SynchronizationContextDispatcher : IDispatcher
{
    private readonly SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();

    /// <inheritdoc />
    public Task InvokeAsync(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        context.Post(_ =>
        {
            try
            {
                action();
                done.SetResult();
            }
            catch (Exception exception)
            {
                done.SetException(exception);
            }
        }, null);
        return done.Task;
    }
}
