namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// Tells when the startup has settled enough for the startup prompts to decide.
/// </summary>
public interface IStartupReadiness
{
    /// <summary>Completes once the startup has settled.</summary>
    Task WhenReadyAsync(CancellationToken cancellation);
}
