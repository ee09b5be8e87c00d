namespace QuareFen.IssueReporting;

/// <summary>
/// Where the user started a report from.
/// </summary>
public enum IssueReportEntryPoint
{
    /// <summary>The help menu.</summary>
    HelpMenu,

    /// <summary>A crashed tab or pinned guest.</summary>
    CrashedContent,
}
