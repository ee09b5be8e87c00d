namespace QuareFen.IssueReporting;

/// <summary>
/// A collected report: one zip file in the service's work folder.
/// </summary>
/// <param name="Name">The package's name, which its file and its copies are named after.</param>
/// <param name="FilePath">The zip file.</param>
public sealed record IssueReportPackage(string Name, string FilePath);
