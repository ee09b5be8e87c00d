namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Runs work on the thread that owns what the view binds to.
/// </summary>
public interface IDispatcher
{
    /// <summary>Queues <paramref name="action"/>; the task ends when it has run, or with its failure.</summary>
    Task InvokeAsync(Action action);
}
