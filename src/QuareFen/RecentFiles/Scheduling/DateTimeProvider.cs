namespace QuareFen.RecentFiles.Scheduling;

/// <summary>
/// The time of a <see cref="TimeProvider"/>, in this machine's time zone.
/// </summary>
public sealed class DateTimeProvider : IDateTimeProvider
{
    private readonly TimeProvider timeProvider;

    /// <summary>Tells the time of <paramref name="timeProvider"/>.</summary>
    public DateTimeProvider(TimeProvider timeProvider)
    {
        ArgumentNullException.ThrowIfNull(timeProvider);
        this.timeProvider = timeProvider;
    }

    /// <inheritdoc />
    public DateTime Now => timeProvider.GetUtcNow().LocalDateTime;
}
