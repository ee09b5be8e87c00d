namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// The window automatic dialogs open over, as the window itself reports it.
/// </summary>
public interface IAutomaticDialogWindow
{
    /// <summary>Completed when no drag or similar gesture is in progress.</summary>
    Task WhenGestureEnds { get; }

    /// <summary>Whether the window can show a dialog at all.</summary>
    bool CanPresent { get; }

    /// <summary>Whether the window is busy with something a dialog must not interrupt.</summary>
    bool IsBusy { get; }

    /// <summary>Holds the guest windows back until the returned handle is disposed.</summary>
    IDisposable HoldGuestWindows();
}
