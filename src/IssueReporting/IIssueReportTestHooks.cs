namespace QuareFen.Presentation.IssueReporting;

/// <summary>
/// The switches an automated test arms, so the report window's sequences are testable end to end.
/// </summary>
public interface IIssueReportTestHooks
{
    /// <summary>
    /// Whether the hooks are available.
    /// </summary>
    bool AreOffered { get; }

    /// <summary>
    /// Holds sending long enough to act on the window during it.
    /// </summary>
    bool SlowSending { get; set; }

    /// <summary>
    /// Makes the sending fail.
    /// </summary>
    bool FailSending { get; set; }

    /// <summary>
    /// Ignores the limit on sending again.
    /// </summary>
    bool IgnoreSendLimit { get; set; }
}
