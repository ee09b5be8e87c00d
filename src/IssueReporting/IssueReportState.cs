namespace QuareFen.Presentation.IssueReporting;

/// <summary>
/// A report window's states.
/// </summary>
public enum IssueReportState
{
    /// <summary>
    /// Working covers both sending and saving; each outcome has its own state.
    /// </summary>
    Editing,
    Working,
    Sent,
    Saved,
    SendFailed,
    SaveFailed,
    SendThrottled
}
