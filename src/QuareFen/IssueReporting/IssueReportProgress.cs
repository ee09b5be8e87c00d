namespace QuareFen.IssueReporting;

/// <summary>
/// How far the current step of a run has come.
/// </summary>
/// <param name="Fraction">The part of the step done, from 0 to 1.</param>
/// <param name="Phase">What is being packaged or transmitted.</param>
/// <param name="Step">Which step is under way.</param>
public sealed record IssueReportProgress(double Fraction, IssueReportPhase Phase, IssueReportStep Step);
