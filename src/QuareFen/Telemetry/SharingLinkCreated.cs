namespace QuareFen.Telemetry;

/// <summary>
/// A local file was uploaded and shared through a link.
/// </summary>
public sealed record SharingLinkCreated;
