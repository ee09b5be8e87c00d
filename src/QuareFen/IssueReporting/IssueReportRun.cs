namespace QuareFen.IssueReporting;

/// <summary>
/// What one send or save gives back: the package it used, collected or given, and how it ended.
/// </summary>
/// <param name="Package">The package the run sent or saved, now the caller's to keep or discard.</param>
/// <param name="Result">How the run ended.</param>
public sealed record IssueReportRun(IssueReportPackage Package, IssueReportResult Result);
