using QuareFen.Docking.Shared;

namespace QuareFen.DockHost.Presentation;

/// <summary>
/// A top-level window of the application that shows the windows of its tabs' contents. The
/// application hands it in.
/// </summary>
public interface IDockableWindowHost
{
    /// <summary>Shows a content's window, once attached, docked in this window.</summary>
    void Dock(IDockableWindow window);
}
