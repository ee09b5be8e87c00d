namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// Picks which of the startup prompts are shown.
/// </summary>
public interface IStartupPromptPolicy
{
    /// <summary>The prompts to show, in their order.</summary>
    Task<IReadOnlyList<IStartupPrompt>> SelectAsync(IReadOnlyList<IStartupPrompt> candidates, CancellationToken cancellation);
}
