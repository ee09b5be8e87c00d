// Stands in for the telemetry service: it keeps the events tracked instead of sending them.
using QuareFen.Telemetry;

namespace QuareFen.Stubs;

/// <summary>
/// Telemetry that keeps every event, in the order tracked.
/// </summary>
public sealed class KeptTelemetry : ITelemetry
{
    private readonly List<object> events = new();

    /// <summary>The events tracked so far.</summary>
    public IReadOnlyList<object> Events => events;

    /// <inheritdoc />
    public void Track(object telemetryEvent)
    {
        ArgumentNullException.ThrowIfNull(telemetryEvent);
        events.Add(telemetryEvent);
    }
}
