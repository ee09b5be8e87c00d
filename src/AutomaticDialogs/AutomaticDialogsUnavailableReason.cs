namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// Why an automatic dialog may not be shown.
/// </summary>
public enum AutomaticDialogsUnavailableReason
{
    /// <summary>The flow asking was cancelled.</summary>
    FlowCancelled,

    /// <summary>The automation test mode turns automatic dialogs off.</summary>
    TestModeOff,

    /// <summary>Another flow holds the lock.</summary>
    LockBusy,

    /// <summary>The user's drag did not end in time.</summary>
    GestureInProgress,

    /// <summary>The window has closed or cannot present.</summary>
    IndicatorClosed,

    /// <summary>The window is busy or already shows a dialog.</summary>
    WindowBusy,
}
