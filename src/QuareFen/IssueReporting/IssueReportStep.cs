namespace QuareFen.IssueReporting;

/// <summary>
/// Which step of a run is under way.
/// </summary>
public enum IssueReportStep
{
    /// <summary>The package is being collected.</summary>
    Collecting,

    /// <summary>The package is being sent.</summary>
    Sending,

    /// <summary>The package is being saved to a file.</summary>
    Saving,
}
