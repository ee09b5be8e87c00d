namespace QuareFen.IssueReporting;

/// <summary>
/// How sending or saving a package ended.
/// </summary>
public enum IssueReportOutcome
{
    /// <summary>The package was sent or saved.</summary>
    Completed,

    /// <summary>The package could not be sent or saved; it is kept.</summary>
    Failed,
}
