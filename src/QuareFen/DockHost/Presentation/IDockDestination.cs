using QuareFen.Docking.Shared;

namespace QuareFen.DockHost.Presentation;

/// <summary>
/// Something a document can be opened in, as a new tab.
/// </summary>
public interface IDockDestination
{
    /// <summary>
    /// Opens a tab titled <paramref name="title"/> whose content is launched with the command
    /// line; true once its window has attached.
    /// </summary>
    Task<bool> OpenWithCommandLineAsync(string commandLine, string title, TabLoadPhase phase, TabPlacement placement);
}
