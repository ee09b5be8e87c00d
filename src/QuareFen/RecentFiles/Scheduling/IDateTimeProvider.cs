namespace QuareFen.RecentFiles.Scheduling;

/// <summary>
/// Tells the time.
/// </summary>
public interface IDateTimeProvider
{
    /// <summary>The local date and time now.</summary>
    DateTime Now { get; }
}
