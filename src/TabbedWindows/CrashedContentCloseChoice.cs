namespace QuareFen.Presentation.TabbedWindows;

/// <summary>
/// What closing a crashed document's tab does.
/// </summary>
public enum CrashedContentCloseChoice
{
    /// <summary>The document is reloaded; the tab stays open.</summary>
    Restore,

    /// <summary>The close goes through.</summary>
    Close,

    /// <summary>Nothing is done; the tab stays open.</summary>
    Cancel
}
