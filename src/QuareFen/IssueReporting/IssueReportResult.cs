namespace QuareFen.IssueReporting;

/// <summary>
/// How sending or saving a package ended.
/// </summary>
/// <param name="Outcome">Whether it completed.</param>
/// <param name="Location">The saved file, when a save completed; otherwise null.</param>
public sealed record IssueReportResult(IssueReportOutcome Outcome, string? Location);
