namespace QuareFen.IssueReporting;

/// <summary>
/// Allows one report in every <see cref="Interval"/>.
/// </summary>
public sealed class IssueReportThrottle : IIssueReportThrottle
{
    /// <summary>How long after a sent report the next one may be sent.</summary>
    public static readonly TimeSpan Interval = TimeSpan.FromMinutes(5);

    private readonly TimeProvider timeProvider;
    private DateTimeOffset? lastSent;

    /// <summary>Measures the interval with <paramref name="timeProvider"/>.</summary>
    public IssueReportThrottle(TimeProvider timeProvider)
    {
        ArgumentNullException.ThrowIfNull(timeProvider);
        this.timeProvider = timeProvider;
    }

    /// <inheritdoc />
    public bool AllowsSending => lastSent is not { } last || timeProvider.GetUtcNow() - last >= Interval;

    /// <inheritdoc />
    public void RecordSent() => lastSent = timeProvider.GetUtcNow();
}
