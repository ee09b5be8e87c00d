namespace QuareFen.IssueReporting;

/// <summary>
/// Where the user started a report from.
/// </summary>
public enum IssueReportEntryPoint
{
    /// <summary>The help menu.</summary>
    HelpMenu,
}
