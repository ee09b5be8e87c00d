namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// The answer to a lock request; disposing it releases what was taken.
/// </summary>
public interface IAutomaticDialogLock : IDisposable
{
    /// <summary>Whether the flow may show its dialog.</summary>
    bool IsGranted { get; }

    /// <summary>Why the lock was refused; <see langword="null"/> when it was granted.</summary>
    AutomaticDialogsUnavailableReason? Reason { get; }
}
