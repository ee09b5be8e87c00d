using System.IO.Compression;
using Microsoft.Extensions.Time.Testing;
using MiraLor;
using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.IssueReporting;
using QuareFen.DockHost.Presentation;
using QuareFen.Docking.Shared;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.IssueReporting;
using QuareFen.Presentation.TabbedWindows;
using QuareFen.Stubs;
using QuareFen.Stubs.IssueReporting;
using QuareFen.Windows.CommandLine;

namespace QuareFen.Presentation.Tests.TabbedWindows;

/// <summary>
/// The tabs composed as the program composes them, over the stand-in editors and a temporary
/// folder of recovery records, with the crash reports sent through the issue report service to the
/// support server's stand-in; the host window and the crashed-tab questions are the small doubles below.
/// </summary>
internal sealed class TabsHost : IDisposable
{
    public TabsHost()
    {
        Folder = Directory.CreateTempSubdirectory("tabs-").FullName;
        Logger = new FileLogger(Path.Combine(Folder, "logs"), Time);
        Records = new RecoveryFilesManager(Path.Combine(Folder, "recovery"), processId => Editors!.IsRunning(processId));
        Editors = new EditorWindowFactory(Records, Path.Combine(Folder, "crashes"), Time);
        Receiver = new SupportReportReceiver(Path.Combine(Folder, "inbox"));
        var reports = new IssueReportService(Path.Combine(Folder, "logs"), Path.Combine(Folder, "work"), Receiver.Address,
            http, new IssueReportTestHooks(TestConfiguration.Off), Time);
        Windows = new CrashAwareWindowsListViewModel(Editors, Logger, new CrashReportSender(reports, Path.Combine(Folder, "crashes"), Logger));
        List = (CrashAwareTabsListViewModel)Windows.AddWindow(Window);
        List.Questions = new CrashedTabQuestions(Asker, Asker);
    }

    private readonly HttpClient http = new();

    public string Folder { get; }
    public FakeTimeProvider Time { get; } = new(new DateTimeOffset(2026, 3, 1, 9, 0, 0, TimeSpan.Zero));
    public ILogger Logger { get; }
    public RecoveryFilesManager Records { get; }
    public EditorWindowFactory Editors { get; }
    public SupportReportReceiver Receiver { get; }
    public HostWindow Window { get; } = new();
    public Asker Asker { get; } = new();
    public CrashAwareWindowsListViewModel Windows { get; }
    public CrashAwareTabsListViewModel List { get; }

    /// <summary>Opens a local document through the windows list; the tab it opened in.</summary>
    public async Task<CrashAwareTabContentViewModel> OpenAsync(string name)
    {
        await Windows.OpenWithCommandLineAsync(ArgumentsBuilder.GetOpenLocalFileArguments(Path.Combine(Folder, name)), name, TabLoadPhase.Open, TabPlacement.NewOrFocusedWindow);
        return (CrashAwareTabContentViewModel)List.Tabs[^1];
    }

    /// <summary>The files of the archive at <paramref name="path"/>.</summary>
    public static string[] Entries(string path)
    {
        using var archive = ZipFile.OpenRead(path);
        return archive.Entries.Select(entry => entry.FullName).ToArray();
    }

    /// <summary>Waits, half a minute at most, until the crash reports of the process are sent and no longer kept.</summary>
    public void WaitUntilSent(int processId)
    {
        var folder = Path.Combine(Folder, "crashes", processId.ToString());
        for (var tries = 0; Directory.Exists(folder) && tries < 3000; tries++)
            Thread.Sleep(10);
    }

    public void Dispose()
    {
        Receiver.Dispose();
        http.Dispose();
        Directory.Delete(Folder, recursive: true);
    }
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
