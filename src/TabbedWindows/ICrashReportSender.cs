using QuareFen.IssueReporting;

namespace QuareFen.Presentation.TabbedWindows;

/// <summary>
/// Sends or saves the pending crash reports of one process.
/// </summary>
public interface ICrashReportSender
{
    /// <summary>
    /// Sends the reports of the given process in the background.
    /// </summary>
    void SendReportsForProcess(int processId);

    /// <summary>
    /// Bundles the reports of the given process into an archive at the chosen path.
    /// </summary>
    void SaveReportsForProcess(int processId, string archivePath);
}
