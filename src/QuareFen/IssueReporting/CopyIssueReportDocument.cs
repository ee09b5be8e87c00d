namespace QuareFen.IssueReporting;

/// <summary>
/// How the caller copies the open document into a report's package: it writes the document, as it
/// is open now, into <paramref name="destination"/>.
/// </summary>
/// <param name="destination">The package's entry for the document.</param>
/// <param name="cancellationToken">Stops the copy.</param>
public delegate Task CopyIssueReportDocument(Stream destination, CancellationToken cancellationToken);
