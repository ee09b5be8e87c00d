namespace QuareFen.Docking.Shared;

/// <summary>
/// Which window a newly opened tab goes to.
/// </summary>
public enum TabPlacement
{
    /// <summary>The window of the tab list it is opened through.</summary>
    CurrentWindow,

    /// <summary>The focused window, or a new one when no window is open.</summary>
    NewOrFocusedWindow
}
