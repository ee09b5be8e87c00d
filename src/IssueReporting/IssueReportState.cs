namespace QuareFen.Presentation.IssueReporting;

/// <summary>
/// A report window's states.
/// </summary>
/// <remarks>
/// Working covers both sending and saving; each outcome has its own state.
/// </remarks>
public enum IssueReportState
{
    Editing,
    Working,
    Sent,
    Saved,
    SendFailed,
    SaveFailed,
    SendThrottled
}
