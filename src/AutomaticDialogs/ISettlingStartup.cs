namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// A part of the startup that the startup prompts wait for.
/// </summary>
public interface ISettlingStartup
{
    /// <summary>Completes once this part has settled.</summary>
    Task WhenSettledAsync(CancellationToken cancellation);
}
