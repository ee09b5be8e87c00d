namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Lets a caller start a task it does not await.
/// </summary>
public static class TaskExtensions
{
    /// <summary>
    /// Lets the task run on without awaiting it; a failure is logged instead of lost.
    /// </summary>
    public static async void Forget(this Task task, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(task);
        ArgumentNullException.ThrowIfNull(logger);
        try
        {
            await task.ConfigureAwait(true);
        }
        catch (OperationCanceledException)
        {
            // A cancelled task was stopped on purpose.
        }
        catch (Exception exception)
        {
            logger.LogError("A task that nobody awaited failed.", exception);
        }
    }
}
