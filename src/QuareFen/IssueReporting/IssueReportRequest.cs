namespace QuareFen.IssueReporting;

/// <summary>
/// What the caller opens a report dialog with.
/// </summary>
/// <param name="EntryPoint">Where the user started the report from.</param>
/// <param name="DocumentName">The name of the open document, or null when none is open.</param>
/// <param name="CopyDocument">Copies the open document into the package, or null when none is open.</param>
/// <param name="ReporterEmail">The reporter's own email address, when one is signed in.</param>
public sealed record IssueReportRequest(
    IssueReportEntryPoint EntryPoint,
    string? DocumentName,
    CopyIssueReportDocument? CopyDocument,
    string? ReporterEmail);
