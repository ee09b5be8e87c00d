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
    /// <param name="report">A <see cref="IssueReport"/> value.</param>
    /// <param name="collected">A <see cref="IssueReportPackage"/> value.</param>
    Task<string> PickFileAsync(IssueReport report, IssueReportPackage collected);

    /// <summary>
    /// Shows a saved file to the user.
    /// </summary>
    /// <param name="path">A <see cref="string"/> value.</param>
    void ShowFile(string path);
}
