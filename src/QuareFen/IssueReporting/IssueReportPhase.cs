namespace QuareFen.IssueReporting;

/// <summary>
/// What is being packaged or transmitted.
/// </summary>
public enum IssueReportPhase
{
    /// <summary>The diagnostic log files.</summary>
    Logs,

    /// <summary>The open document.</summary>
    Document,

    /// <summary>The whole package.</summary>
    Package,
}
