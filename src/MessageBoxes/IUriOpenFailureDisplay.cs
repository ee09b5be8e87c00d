namespace QuareFen.Presentation.MessageBoxes;

/// <summary>
/// Tells the user that a page could not be opened.
/// </summary>
public interface IUriOpenFailureDisplay
{
    /// <summary>Tells that no component on the platform opens this kind of page.</summary>
    void ShowNoDefaultBrowser();

    /// <summary>Tells that <paramref name="url"/> could not be opened, and the platform's reason.</summary>
    void ShowOpenFailed(string url, string reason);
}
