namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// A dialog that may be shown once the application has started.
/// </summary>
public interface IStartupPrompt
{
    /// <summary>How the prompt ranks against the others.</summary>
    StartupPromptKind Kind { get; }

    /// <summary>Whether the prompt should be shown on this start.</summary>
    Task<bool> IsDueAsync(CancellationToken cancellation);

    /// <summary>Shows the prompt under the lock its caller holds.</summary>
    Task ShowAsync(IAutomaticDialogLock dialogLock, CancellationToken cancellation);
}
