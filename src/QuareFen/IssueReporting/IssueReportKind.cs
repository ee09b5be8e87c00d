namespace QuareFen.IssueReporting;

/// <summary>
/// What a report is about.
/// </summary>
public enum IssueReportKind
{
    /// <summary>The report sends the diagnostic logs.</summary>
    SendingLogs,
}
