namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The TelreZo website of the signed in account.
/// </summary>
public interface ITelreZoWebsite
{
    /// <summary>
    /// Completes once the request to display the page was accepted.
    /// </summary>
    Task OpenAsync(CancellationToken cancellationToken);
}
