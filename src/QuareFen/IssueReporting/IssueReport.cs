namespace QuareFen.IssueReporting;

/// <summary>
/// A report as shaped for collection and transportation.
/// </summary>
/// <param name="Kind">What the report is about.</param>
/// <param name="Description">The reporter's description of the issue.</param>
/// <param name="SupportCaseNumber">The support case the report belongs to, or empty.</param>
/// <param name="IncludeDocument">Whether the open document goes into the package.</param>
/// <param name="DocumentName">The document's name, when it is included.</param>
/// <param name="CopyDocument">Copies the document into the package, when it is included.</param>
/// <param name="EntryPoint">Where the user started the report from.</param>
/// <param name="ReporterEmail">The reporter's own email address, when one is signed in.</param>
public sealed record IssueReport(
    IssueReportKind Kind,
    string Description,
    string SupportCaseNumber,
    bool IncludeDocument,
    string? DocumentName,
    CopyIssueReportDocument? CopyDocument,
    IssueReportEntryPoint EntryPoint,
    string? ReporterEmail);
