using QuareFen.Presentation.Dialogs;
using MiraLor.Utils;

namespace QuareFen.Presentation.MessageBoxes;

/// <summary>
/// Something went wrong and no closer account is at hand.
/// </summary>
/// <param name="Key">Which words the message gives; <see cref="Keys.Failed"/> unless the caller knows more.</param>
public sealed record GenericError(GenericError.Keys Key = GenericError.Keys.Failed)
{
    /// <summary>The words a generic error can give.</summary>
    public enum Keys
    {
        /// <summary>The action failed.</summary>
        Failed,

        /// <summary>The file name is too long.</summary>
        InvalidFileNameTooLong,

        /// <summary>The user has to sign in.</summary>
        NotLogged,
    }
}

/// <summary>
/// There is no connection to the network.
/// </summary>
public sealed record NoConnectionError();

/// <summary>
/// The platform has no component that could open the page.
/// </summary>
public sealed record NoDefaultBrowserError();

/// <summary>
/// The page could not be opened.
/// </summary>
/// <param name="Url">The page the viewer meant to open.</param>
/// <param name="Reason">The platform's account of the failure.</param>
public sealed record UriOpenError(string Url, string Reason);

/// <summary>
/// Declares the viewer's two verdicts about opening a page in the platform's component.
/// </summary>
/// <param name="noDefaultBrowser">Observes that no component offers this kind of page.</param>
/// <param name="openFailed">Observes that the page could not be opened.</param>
/// <param name="logger">Records a display that could not be shown.</param>
/// <exception cref="ArgumentNullException"/>
/// <seealso cref="IUriOpenFailureDisplay"/>
public sealed class NoticeUriOpenFailureDisplay(
    INotice<NoDefaultBrowserError> noDefaultBrowser,
    INotice<UriOpenError> openFailed,
    Core.Contracts.Interfaces.ILogger logger) : IUriOpenFailureDisplay
{
    private readonly INotice<NoDefaultBrowserError> noDefaultBrowser =
        noDefaultBrowser ?? throw new ArgumentNullException(nameof(noDefaultBrowser));

    private readonly INotice<UriOpenError> openFailed =
        openFailed ?? throw new ArgumentNullException(nameof(openFailed));

    private readonly Core.Contracts.Interfaces.ILogger logger =
        logger ?? throw new ArgumentNullException(nameof(logger));

    /// <inheritdoc/>
    public void ShowNoDefaultBrowser() =>
        ShowAsync(() => noDefaultBrowser.ShowAsync(new NoDefaultBrowserError()));

    /// <inheritdoc/>
    public void ShowOpenFailed(string url, string reason) =>
        ShowAsync(() => openFailed.ShowAsync(new UriOpenError(url, reason)));

    /// <summary>
    /// The public methods fire this task and drop it, so every failure is caught here and logged
    /// instead of going unobserved.
    /// </summary>
    private async Task ShowAsync(Func<Task> show)
    {
        try
        {
            // Resumes on the caller's context, which the notice may need for any UI work after the
            // show.
            await show().ConfigureAwait(true);
        }
        catch (Exception exception)
        {
            // A notice that fails to show is only logged; the caller never learns of it.
            logger.LogError("Showing that a URI could not be opened failed.", exception);
        }
    }
}
