namespace QuareFen.IssueReporting;

/// <summary>
/// Limits how often reports are sent.
/// </summary>
public interface IIssueReportThrottle
{
    /// <summary>Whether a report may be sent now.</summary>
    bool AllowsSending { get; }

    /// <summary>Records that a report has been sent.</summary>
    void RecordSent();
}
