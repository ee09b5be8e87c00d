using QuareFen.IssueReporting;

namespace QuareFen.Presentation.IssueReporting;

/// <summary>
/// A window's own way to pick where a report is saved and to show the saved file.
/// </summary>
public interface IIssueReportFilePicker
{
    /// <summary>
    /// The folder a kept copy of a sent report lives in.
    /// </summary>
    string SentCopyFolder { get; }

    /// <summary>
    /// Asks where to save and returns the chosen full path; null when the user cancels.
    /// </summary>
    /// <param name="report">The report being saved.</param>
    /// <param name="collected">The package collected for it.</param>
    Task<string> PickFileAsync(IssueReport report, IssueReportPackage collected);

    /// <summary>
    /// Shows a saved file to the user.
    /// </summary>
    /// <param name="path">The saved file's full path.</param>
    void ShowFile(string path);
}
