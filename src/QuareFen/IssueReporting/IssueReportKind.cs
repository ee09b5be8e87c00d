namespace QuareFen.IssueReporting;

/// <summary>
/// What a report is about.
/// </summary>
public enum IssueReportKind
{
    /// <summary>The report sends the diagnostic logs.</summary>
    SendingLogs,

    /// <summary>The report sends the crash reports a crashed process left.</summary>
    Crash,
}
