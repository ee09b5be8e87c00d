// Stands in for the editor processes that the tabs host, and their windows: launching an editor
// for a command line, its window attaching, and its exit or crash.
using MiraLor;
using MiraLor.FileSystemInteractions.Recovery;
using QuareFen.DockHost.Presentation;
using QuareFen.Docking.Shared;
using QuareFen.Windows.CommandLine;

namespace QuareFen.Stubs;

/// <summary>
/// Launches stand-in editors. Each gets a process id and, as an editor does, keeps a recovery
/// record for the document its command line names; its window attaches at once unless
/// <see cref="HoldsWindows"/> is set. <see cref="Exit"/> ends an editor: a clean exit drops its
/// record, a crash keeps it and leaves a crash report in the process's folder under the crash
/// reports folder.
/// </summary>
public sealed class EditorWindowFactory : IDockableWindowFactory
{
    private readonly Dictionary<Guid, (EditorWindow Window, TaskCompletionSource<IDockableWindow?> Attached)> running = new();
    private readonly List<EditorWindow> launched = new();
    private readonly RecoveryFilesManager recoveryFiles;
    private readonly ICommandLineFileKeyExtractor fileKeyExtractor = new CommandLineFileKeyExtractor();
    private readonly string crashReportsFolder;
    private readonly TimeProvider timeProvider;
    private int lastProcessId = 4100;

    /// <summary>Keeps the editors' records in <paramref name="recoveryFiles"/> and their crash reports in <paramref name="crashReportsFolder"/>.</summary>
    public EditorWindowFactory(RecoveryFilesManager recoveryFiles, string crashReportsFolder, TimeProvider timeProvider)
    {
        ArgumentNullException.ThrowIfNull(recoveryFiles);
        ArgumentException.ThrowIfNullOrEmpty(crashReportsFolder);
        ArgumentNullException.ThrowIfNull(timeProvider);
        this.recoveryFiles = recoveryFiles;
        this.crashReportsFolder = crashReportsFolder;
        this.timeProvider = timeProvider;
    }

    /// <inheritdoc />
    public event EventHandler<ContentProcessExitedEventArgs>? ContentProcessExited;

    /// <summary>While set, editors start but their windows do not attach.</summary>
    public bool HoldsWindows { get; set; }

    /// <summary>Every editor launched, in order.</summary>
    public IReadOnlyList<EditorWindow> Launched => launched;

    /// <inheritdoc />
    public Task<IDockableWindow?> LaunchAsync(Guid token, string commandLine, TabLoadPhase phase)
    {
        var window = new EditorWindow(++lastProcessId, commandLine, phase);
        launched.Add(window);
        if (fileKeyExtractor.TryExtract(CommandLineArguments.Split(commandLine), out var fileKey))
        {
            recoveryFiles.Save(new RecoverableFile(fileKey, timeProvider.GetUtcNow().UtcDateTime, window.ProcessId));
        }

        var attached = new TaskCompletionSource<IDockableWindow?>();
        running[token] = (window, attached);
        if (!HoldsWindows)
        {
            attached.SetResult(window);
        }

        return attached.Task;
    }

    /// <inheritdoc />
    public void CancelRegistration(Guid token)
    {
        if (running.TryGetValue(token, out var editor))
        {
            editor.Attached.TrySetResult(null);
        }
    }

    /// <summary>Whether the editor with the process id still runs.</summary>
    public bool IsRunning(int processId) => running.Values.Any(editor => editor.Window.ProcessId == processId);

    /// <summary>Ends the editor process with the exit code after it ran for <paramref name="uptime"/>.</summary>
    public void Exit(int processId, int exitCode, TimeSpan uptime)
    {
        var (token, editor) = running.Single(entry => entry.Value.Window.ProcessId == processId);
        if (exitCode != 0)
        {
            var folder = Directory.CreateDirectory(Path.Combine(crashReportsFolder, processId.ToString()));
            File.WriteAllText(Path.Combine(folder.FullName, "crash.txt"), $"Process {processId} exited with code {exitCode} after {uptime}.");
        }
        else if (fileKeyExtractor.TryExtract(CommandLineArguments.Split(editor.Window.CommandLine), out var fileKey))
        {
            // An editor that closes cleanly has saved or discarded its document: nothing is left to recover.
            recoveryFiles.Remove(fileKey);
        }

        // The launch stays registered while the host hears of the exit, so that it can cancel it.
        ContentProcessExited?.Invoke(this, new ContentProcessExitedEventArgs(token, exitCode, processId, uptime));
        running.Remove(token);
    }
}
