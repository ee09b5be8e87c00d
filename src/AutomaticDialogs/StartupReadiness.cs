using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// Combines the settling of every startup participant into one readiness signal. It settles once, when every
/// participant has settled, bounded so a participant that never settles cannot hold the prompts back: past the bound it
/// still settles, with a warning that names the participants that did not settle in time. Every caller gets the same settle.
/// </summary>
public sealed class StartupReadiness : IStartupReadiness
{
    private readonly IReadOnlyList<ISettlingStartup> participants;
    private readonly TimeSpan bound;
    private readonly ILogger logger;
    private readonly object gate = new();
    private Task ready;

    public StartupReadiness(IEnumerable<ISettlingStartup> participants, TimeSpan bound, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(participants);
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(bound, TimeSpan.Zero);
        ArgumentNullException.ThrowIfNull(logger);

        this.participants = participants.ToList();
        this.bound = bound;
        this.logger = logger;
    }

    public Task WhenReadyAsync(CancellationToken cancellation)
    {
        lock (gate)
        {
            // The lock makes every caller share one settle task, started by the first call.
            ready ??= SettleAsync();
        }

        // Cancellation only stops this caller's wait; the shared settle keeps running for other
        // callers.
        return ready.WaitAsync(cancellation);
    }

    private async Task SettleAsync()
    {
        // Participants get CancellationToken.None, because the settle is shared and no one
        // caller's token may cut it short.
        Task[] settled = participants.Select(participant => participant.WhenSettledAsync(CancellationToken.None)).ToArray();
        Task all = Task.WhenAll(settled);
        // Whichever finishes first wins; the delay is not canceled, and a participant that settles
        // later is ignored.
        if (await Task.WhenAny(all, Task.Delay(bound)) == all)
        {
            return;
        }

        string unsettled = string.Join(
            ", ",
            participants.Where((_, index) => !settled[index].IsCompleted)
                .Select(participant => participant.GetType().Name));
        logger.LogWarn($"[StartupReadiness] Not settled within {bound.TotalSeconds} s: {unsettled}. The startup prompts decide without them.");
    }
}
