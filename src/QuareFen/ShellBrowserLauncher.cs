using System.ComponentModel;
using QuareFen.Presentation.MessageBoxes;

namespace QuareFen;

/// <summary>
/// Has the operating system open pages in the user's default browser, and tells the user when it
/// cannot.
/// </summary>
public sealed class ShellBrowserLauncher : IBrowserLauncher
{
    /// <summary>The system's answer when no program is registered for the page.</summary>
    private const int NoAssociation = 1155;

    private readonly IUriOpenFailureDisplay failureDisplay;
    private readonly string? command;

    /// <summary>Opens pages through the shell, or through <paramref name="command"/> where one is given.</summary>
    /// <param name="failureDisplay">Tells the user a page could not be opened.</param>
    /// <param name="command">A program run with the page's address instead of the shell's default browser.</param>
    public ShellBrowserLauncher(IUriOpenFailureDisplay failureDisplay, string? command = null)
    {
        ArgumentNullException.ThrowIfNull(failureDisplay);
        this.failureDisplay = failureDisplay;
        this.command = command;
    }

    /// <inheritdoc />
    public void Open(string url)
    {
        ArgumentException.ThrowIfNullOrEmpty(url);
        try
        {
            ShellStart.Open(url, command);
        }
        catch (Win32Exception exception) when (exception.NativeErrorCode == NoAssociation)
        {
            failureDisplay.ShowNoDefaultBrowser();
        }
        catch (Win32Exception exception)
        {
            failureDisplay.ShowOpenFailed(url, exception.Message);
        }
    }
}
