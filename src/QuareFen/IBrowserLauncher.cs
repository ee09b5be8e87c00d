namespace QuareFen;

/// <summary>
/// Opens a web page in the user's browser.
/// </summary>
public interface IBrowserLauncher
{
    /// <summary>Asks for <paramref name="url"/> to be shown; a page that cannot be opened is told to the user.</summary>
    void Open(string url);
}
