using System.IO.Compression;
using System.Net;
using System.Net.Http.Headers;
using QuareFen.Presentation.IssueReporting;

namespace QuareFen.IssueReporting;

/// <summary>
/// Collects the diagnostic log files, and the open document when the report includes it, into one
/// zip package; saves packages as files and sends them over HTTP to the support server.
/// </summary>
public sealed class IssueReportService : IIssueReportService
{
    /// <summary>How long <see cref="IIssueReportTestHooks.SlowSending"/> holds a send.</summary>
    public static readonly TimeSpan SlowSendingHold = TimeSpan.FromSeconds(10);

    private const int ChunkSize = 81920;
    private readonly string logFolder;
    private readonly string workFolder;
    private readonly Uri supportAddress;
    private readonly HttpClient httpClient;
    private readonly IIssueReportTestHooks testHooks;
    private readonly TimeProvider timeProvider;

    /// <summary>Wires the service to the logs, its work folder and the support server.</summary>
    /// <param name="logFolder">The folder the logger writes its files in.</param>
    /// <param name="workFolder">The folder packages are built and kept in until discarded.</param>
    /// <param name="supportAddress">The support server's address that reports are posted to.</param>
    /// <param name="httpClient">Posts the reports.</param>
    /// <param name="testHooks">The switches the report dialog sets; read while sending.</param>
    /// <param name="timeProvider">Names packages and holds a slowed send.</param>
    public IssueReportService(
        string logFolder,
        string workFolder,
        Uri supportAddress,
        HttpClient httpClient,
        IIssueReportTestHooks testHooks,
        TimeProvider timeProvider)
    {
        ArgumentException.ThrowIfNullOrEmpty(logFolder);
        ArgumentException.ThrowIfNullOrEmpty(workFolder);
        ArgumentNullException.ThrowIfNull(supportAddress);
        ArgumentNullException.ThrowIfNull(httpClient);
        ArgumentNullException.ThrowIfNull(testHooks);
        ArgumentNullException.ThrowIfNull(timeProvider);
        this.logFolder = logFolder;
        this.workFolder = workFolder;
        this.supportAddress = supportAddress;
        this.httpClient = httpClient;
        this.testHooks = testHooks;
        this.timeProvider = timeProvider;
    }

    /// <inheritdoc />
    public Task<IssueReportRun> SendAsync(
        IssueReport report,
        IssueReportPackage? collected,
        IProgress<IssueReportProgress>? progress,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(report);
        return RunAsync(report, collected, progress, async package =>
        {
            bool sent = await TransmitAsync(report, package, progress, cancellationToken).ConfigureAwait(false);
            return new IssueReportResult(sent ? IssueReportOutcome.Completed : IssueReportOutcome.Failed, null);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public Task<IssueReportRun> SaveAsync(
        IssueReport report,
        string destination,
        IssueReportPackage? collected,
        IProgress<IssueReportProgress>? progress,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(report);
        ArgumentException.ThrowIfNullOrEmpty(destination);
        return RunAsync(report, collected, progress, async package =>
        {
            bool saved = await StoreAsync(package, destination, progress, cancellationToken).ConfigureAwait(false);
            return new IssueReportResult(saved ? IssueReportOutcome.Completed : IssueReportOutcome.Failed, saved ? destination : null);
        }, cancellationToken);
    }

    /// <inheritdoc />
    public void Discard(IssueReportPackage? package)
    {
        if (package is not null)
        {
            File.Delete(package.FilePath);
        }
    }

    /// <summary>
    /// Packs <paramref name="files"/>, and the document when <paramref name="copyDocument"/> is
    /// given, into a new package in the work folder. A package built here can be sent or saved
    /// like a collected one.
    /// </summary>
    /// <param name="files">The files to pack, each under its own name.</param>
    /// <param name="documentName">The document's name in the package.</param>
    /// <param name="copyDocument">Copies the document into the package, or null.</param>
    /// <param name="progress">Told how far packing has come, or null.</param>
    /// <param name="cancellationToken">Stops packing; the unfinished package is deleted.</param>
    public async Task<IssueReportPackage> PackAsync(
        IReadOnlyList<string> files,
        string? documentName,
        CopyIssueReportDocument? copyDocument,
        IProgress<IssueReportProgress>? progress,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(files);
        Directory.CreateDirectory(workFolder);
        string name = $"IssueReport-{timeProvider.GetUtcNow():yyyyMMdd-HHmmss}-{Guid.NewGuid():N}";
        var package = new IssueReportPackage(name, Path.Combine(workFolder, name + ".zip"));
        int parts = files.Count + (copyDocument is null ? 0 : 1);
        try
        {
            await using FileStream file = File.Create(package.FilePath);
            using var archive = new ZipArchive(file, ZipArchiveMode.Create);
            for (int i = 0; i < files.Count; i++)
            {
                progress?.Report(new IssueReportProgress((double)i / parts, IssueReportPhase.Logs, IssueReportStep.Collecting));
                await using Stream entry = archive.CreateEntry(Path.GetFileName(files[i])).Open();
                // The logger may be appending to its file meanwhile.
                await using var source = new FileStream(files[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                await source.CopyToAsync(entry, cancellationToken).ConfigureAwait(false);
            }

            if (copyDocument is not null)
            {
                progress?.Report(new IssueReportProgress((double)files.Count / parts, IssueReportPhase.Document, IssueReportStep.Collecting));
                await using Stream entry = archive.CreateEntry("document/" + documentName).Open();
                await copyDocument(entry, cancellationToken).ConfigureAwait(false);
            }
        }
        catch (Exception)
        {
            // An unfinished package is of no use to anyone.
            Discard(package);
            throw;
        }

        return package;
    }

    /// <summary>
    /// Collects a package unless one is given, and sends or saves it through <paramref name="finish"/>.
    /// </summary>
    private async Task<IssueReportRun> RunAsync(
        IssueReport report,
        IssueReportPackage? collected,
        IProgress<IssueReportProgress>? progress,
        Func<IssueReportPackage, Task<IssueReportResult>> finish,
        CancellationToken cancellationToken)
    {
        IssueReportPackage package = collected ?? await CollectAsync(report, progress, cancellationToken).ConfigureAwait(false);
        try
        {
            return new IssueReportRun(package, await finish(package).ConfigureAwait(false));
        }
        catch (OperationCanceledException) when (collected is null)
        {
            // The caller never got this package, so it is thrown away here.
            Discard(package);
            throw;
        }
    }

    /// <summary>Packs the log files, and the document when the report includes it.</summary>
    private Task<IssueReportPackage> CollectAsync(
        IssueReport report,
        IProgress<IssueReportProgress>? progress,
        CancellationToken cancellationToken)
    {
        CopyIssueReportDocument? copyDocument = report.IncludeDocument ? report.CopyDocument : null;
        return PackAsync(Directory.GetFiles(logFolder), report.DocumentName, copyDocument, progress, cancellationToken);
    }

    /// <summary>Posts the package with the report's fields; false when the server cannot take it.</summary>
    private async Task<bool> TransmitAsync(
        IssueReport report,
        IssueReportPackage package,
        IProgress<IssueReportProgress>? progress,
        CancellationToken cancellationToken)
    {
        progress?.Report(new IssueReportProgress(0, IssueReportPhase.Package, IssueReportStep.Sending));
        if (testHooks.AreOffered && testHooks.SlowSending)
        {
            await Task.Delay(SlowSendingHold, timeProvider, cancellationToken).ConfigureAwait(false);
        }

        if (testHooks.AreOffered && testHooks.FailSending)
        {
            return false;
        }

        string query = string.Join(
            '&',
            Field("name", package.Name),
            Field("kind", report.Kind.ToString()),
            Field("case", report.SupportCaseNumber),
            Field("entryPoint", report.EntryPoint.ToString()),
            Field("email", report.ReporterEmail),
            Field("description", report.Description));
        using var content = new PackageContent(
            package.FilePath,
            fraction => progress?.Report(new IssueReportProgress(fraction, IssueReportPhase.Package, IssueReportStep.Sending)));
        try
        {
            using HttpResponseMessage response = await httpClient
                .PostAsync(new Uri(supportAddress, "?" + query), content, cancellationToken)
                .ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }
        catch (HttpRequestException)
        {
            return false;
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            // The client timed out; the user did not cancel.
            return false;
        }
    }

    /// <summary>Copies the package to <paramref name="destination"/>; false when it cannot be written there.</summary>
    private static async Task<bool> StoreAsync(
        IssueReportPackage package,
        string destination,
        IProgress<IssueReportProgress>? progress,
        CancellationToken cancellationToken)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination))!);
            await using FileStream source = File.OpenRead(package.FilePath);
            await using FileStream target = File.Create(destination);
            await CopyAsync(
                source,
                target,
                fraction => progress?.Report(new IssueReportProgress(fraction, IssueReportPhase.Package, IssueReportStep.Saving)),
                cancellationToken).ConfigureAwait(false);
            return true;
        }
        catch (OperationCanceledException)
        {
            // A half-written file is not left at the user's chosen place.
            File.Delete(destination);
            throw;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>Copies in chunks, telling the fraction copied after each.</summary>
    private static async Task CopyAsync(Stream source, Stream destination, Action<double> reportFraction, CancellationToken cancellationToken)
    {
        byte[] buffer = new byte[ChunkSize];
        long length = source.Length;
        long done = 0;
        int read;
        while ((read = await source.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) > 0)
        {
            await destination.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
            done += read;
            reportFraction((double)done / length);
        }
    }

    private static string Field(string name, string? value) => name + "=" + Uri.EscapeDataString(value ?? string.Empty);

    /// <summary>A package file as a request body, telling how much of it has been sent.</summary>
    private sealed class PackageContent : HttpContent
    {
        private readonly string path;
        private readonly Action<double> reportFraction;

        public PackageContent(string path, Action<double> reportFraction)
        {
            this.path = path;
            this.reportFraction = reportFraction;
            Headers.ContentType = new MediaTypeHeaderValue("application/zip");
        }

        protected override Task SerializeToStreamAsync(Stream stream, TransportContext? context) =>
            SerializeToStreamAsync(stream, context, CancellationToken.None);

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext? context, CancellationToken cancellationToken)
        {
            await using FileStream source = File.OpenRead(path);
            await CopyAsync(source, stream, reportFraction, cancellationToken).ConfigureAwait(false);
        }

        protected override bool TryComputeLength(out long length)
        {
            length = new FileInfo(path).Length;
            return true;
        }
    }
}
