using QuareFen.Docking.Shared;

namespace QuareFen.DockHost.Presentation;

/// <summary>
/// Launches the content processes that tabs host and hands back their windows.
/// </summary>
public interface IDockableWindowFactory
{
    /// <summary>Raised when a content process launched through this factory exits.</summary>
    event EventHandler<ContentProcessExitedEventArgs> ContentProcessExited;

    /// <summary>
    /// Launches content for the command line under the registration token. The task ends with the
    /// content's window once it attaches, or with <c>null</c> when the launch failed or its
    /// registration was cancelled.
    /// </summary>
    Task<IDockableWindow?> LaunchAsync(Guid token, string commandLine, TabLoadPhase phase);

    /// <summary>Gives up waiting for the window of the launch under the token.</summary>
    void CancelRegistration(Guid token);
}
