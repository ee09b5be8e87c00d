namespace QuareFen.IssueReporting;

/// <summary>
/// Collects a report into a package, sends it or saves it, and discards it.
/// </summary>
public interface IIssueReportService
{
    /// <summary>
    /// Sends <paramref name="collected"/>, or a package newly collected for <paramref name="report"/>
    /// when it is null, to the support server.
    /// </summary>
    /// <param name="report">What the report holds and says.</param>
    /// <param name="collected">The package collected before, or null.</param>
    /// <param name="progress">Told how far the run has come, or null.</param>
    /// <param name="cancellationToken">Stops the run; a package collected by the run is then discarded.</param>
    Task<IssueReportRun> SendAsync(
        IssueReport report,
        IssueReportPackage? collected,
        IProgress<IssueReportProgress>? progress,
        CancellationToken cancellationToken);

    /// <summary>
    /// Saves <paramref name="collected"/>, or a package newly collected for <paramref name="report"/>
    /// when it is null, as the file <paramref name="destination"/>.
    /// </summary>
    /// <param name="report">What the report holds.</param>
    /// <param name="destination">The full path of the file to save.</param>
    /// <param name="collected">The package collected before, or null.</param>
    /// <param name="progress">Told how far the run has come, or null.</param>
    /// <param name="cancellationToken">Stops the run; a package collected by the run is then discarded.</param>
    Task<IssueReportRun> SaveAsync(
        IssueReport report,
        string destination,
        IssueReportPackage? collected,
        IProgress<IssueReportProgress>? progress,
        CancellationToken cancellationToken);

    /// <summary>Deletes a package's files; nothing happens for null.</summary>
    void Discard(IssueReportPackage? package);
}
