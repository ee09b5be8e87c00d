using System.IO.Compression;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Presentation.TabbedWindows;

namespace QuareFen.IssueReporting;

/// <summary>
/// Sends the crash reports a crashed process left, through the issue report service, or bundles
/// them into an archive. Each process's reports are the files in its own folder, named after its
/// process id, under the crash reports folder.
/// </summary>
public sealed class CrashReportSender : ICrashReportSender
{
    private readonly IssueReportService service;
    private readonly string crashReportsFolder;
    private readonly ILogger logger;

    /// <summary>Wires the sender to the issue report service and the crash reports folder.</summary>
    public CrashReportSender(IssueReportService service, string crashReportsFolder, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentException.ThrowIfNullOrEmpty(crashReportsFolder);
        ArgumentNullException.ThrowIfNull(logger);
        this.service = service;
        this.crashReportsFolder = crashReportsFolder;
        this.logger = logger;
    }

    /// <inheritdoc />
    public void SendReportsForProcess(int processId) => SendAsync(processId).Forget(logger);

    /// <inheritdoc />
    public void SaveReportsForProcess(int processId, string archivePath)
    {
        ArgumentException.ThrowIfNullOrEmpty(archivePath);
        try
        {
            File.Delete(archivePath);
            ZipFile.CreateFromDirectory(ReportsFolder(processId), archivePath);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // The command that asked has no way to show a failure; the log keeps it.
            logger.LogWarn($"[CrashReports] The crash reports of process {processId} could not be saved to {archivePath}.", e);
        }
    }

    private async Task SendAsync(int processId)
    {
        string folder = ReportsFolder(processId);
        IssueReportPackage package = await service.PackAsync(Directory.GetFiles(folder), null, null, null, CancellationToken.None).ConfigureAwait(false);
        var report = new IssueReport(IssueReportKind.Crash, $"Process {processId} crashed.", string.Empty, false, null, null, IssueReportEntryPoint.CrashedContent, null);
        IssueReportRun run = await service.SendAsync(report, package, null, CancellationToken.None).ConfigureAwait(false);
        service.Discard(run.Package);
        if (run.Result.Outcome != IssueReportOutcome.Completed)
        {
            logger.LogWarn($"[CrashReports] The crash reports of process {processId} could not be sent; they are kept in {folder}.");
            return;
        }

        // Sent reports are no longer pending.
        Directory.Delete(folder, recursive: true);
    }

    private string ReportsFolder(int processId) => Path.Combine(crashReportsFolder, processId.ToString());
}
