namespace QuareFen.Telemetry;

/// <summary>
/// Records how the application is used.
/// </summary>
public interface ITelemetry
{
    /// <summary>Records that <paramref name="telemetryEvent"/> happened.</summary>
    void Track(object telemetryEvent);
}
