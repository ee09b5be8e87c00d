using Microsoft.Extensions.Time.Testing;
using MiraLor;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.DockHost.Presentation;
using QuareFen.Docking.Shared;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.TabbedWindows;
using QuareFen.Stubs;
using QuareFen.Windows.CommandLine;

namespace QuareFen.Presentation.Tests.TabbedWindows;

/// <summary>
/// The tabs composed as the program composes them, over the stand-in editors and a temporary
/// folder of recovery records; the host window, the crashed-tab questions and the crash report
/// sender are the small doubles below.
/// </summary>
internal sealed class TabsHost : IDisposable
{
    public TabsHost()
    {
        Folder = Directory.CreateTempSubdirectory("tabs-").FullName;
        Logger = new FileLogger(Path.Combine(Folder, "logs"), Time);
        Records = new RecoveryFilesManager(Path.Combine(Folder, "recovery"), processId => Editors!.IsRunning(processId));
        Editors = new EditorWindowFactory(Records, Path.Combine(Folder, "crashes"), Time);
        Windows = new CrashAwareWindowsListViewModel(Editors, Logger, Sender);
        List = (CrashAwareTabsListViewModel)Windows.AddWindow(Window);
        List.Questions = new CrashedTabQuestions(Asker, Asker);
    }

    public string Folder { get; }
    public FakeTimeProvider Time { get; } = new(new DateTimeOffset(2026, 3, 1, 9, 0, 0, TimeSpan.Zero));
    public ILogger Logger { get; }
    public RecoveryFilesManager Records { get; }
    public EditorWindowFactory Editors { get; }
    public RecordingSender Sender { get; } = new();
    public HostWindow Window { get; } = new();
    public Asker Asker { get; } = new();
    public CrashAwareWindowsListViewModel Windows { get; }
    public CrashAwareTabsListViewModel List { get; }

    /// <summary>Opens a local document through the windows list; the tab it opened in.</summary>
    public async Task<CrashAwareTabContentViewModel> OpenAsync(string name)
    {
        var path = Path.Combine(Folder, name);
        await Windows.OpenWithCommandLineAsync(ArgumentsBuilder.GetOpenLocalFileArguments(path), name, TabLoadPhase.Open, TabPlacement.NewOrFocusedWindow);
        return (CrashAwareTabContentViewModel)List.Tabs[^1];
    }

    public void Dispose() => Directory.Delete(Folder, recursive: true);
}

internal sealed class HostWindow : IDockableWindowHost
{
    public List<IDockableWindow> Docked { get; } = new();

    public void Dock(IDockableWindow window) => Docked.Add(window);
}

/// <summary>Answers the crashed-tab questions as set, and keeps what was asked.</summary>
internal sealed class Asker : IQuestion<CrashedTabClose, CrashedContentCloseChoice>, ISaveFileQuestion<CrashReportFile>
{
    public CrashedContentCloseChoice CloseChoice { get; set; } = CrashedContentCloseChoice.Cancel;
    public string? SavePath { get; set; }
    public List<object> Asked { get; } = new();

    public Task<CrashedContentCloseChoice> AskAsync(CrashedTabClose question)
    {
        Asked.Add(question);
        return Task.FromResult(CloseChoice);
    }

    public Task<string?> AskAsync(CrashReportFile request)
    {
        Asked.Add(request);
        return Task.FromResult(SavePath);
    }
}

/// <summary>Keeps the processes whose crash reports it was handed.</summary>
internal sealed class RecordingSender : ICrashReportSender
{
    public List<int> Sent { get; } = new();
    public List<(int ProcessId, string Path)> Saved { get; } = new();

    public void SendReportsForProcess(int processId) => Sent.Add(processId);

    public void SaveReportsForProcess(int processId, string archivePath) => Saved.Add((processId, archivePath));
}
