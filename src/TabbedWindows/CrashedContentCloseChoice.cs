namespace QuareFen.Presentation.TabbedWindows;

/// <summary>
/// What the closing document does about pending crash reports.
/// </summary>
public enum CrashedContentCloseChoice
{
    /// <summary>The reports are restored.</summary>
    Restore,

    /// <summary>The close goes through.</summary>
    Close,

    /// <summary>No report is touched; the window stays open.</summary>
    Cancel
}
