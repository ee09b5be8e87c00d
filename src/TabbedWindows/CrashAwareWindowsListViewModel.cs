using System;

using QuareFen.Core.Contracts.Interfaces;
using QuareFen.DockHost.Presentation;

namespace QuareFen.Presentation.TabbedWindows;

/// <summary>
/// A <see cref="WindowsListViewModelBase"/> whose tab lists are
/// <see cref="CrashAwareTabsListViewModel"/>s. It reads the exit of a crash-aware tab's content
/// process. A clean exit removes the tab. A crash after at least
/// <see cref="CrashRelaunchMinimumUptime"/> relaunches the tab. Any other crash marks the tab
/// crashed.
/// </summary>
public class CrashAwareWindowsListViewModel : WindowsListViewModelBase
{
    /// <summary>
    /// How long a crashed content must have run before its crash is answered with a relaunch,
    /// rather than with marking the tab crashed.
    /// </summary>
    public static readonly TimeSpan CrashRelaunchMinimumUptime = TimeSpan.FromSeconds(50L);

    /// <summary>
    /// With no sender, pinned guest crashes send no reports.
    /// </summary>
    public CrashAwareWindowsListViewModel(
        IDockableWindowFactory dockableWindowFactory,
        ILogger logger,
        ICrashReportSender crashReportSender = null)
        : base(dockableWindowFactory, logger)
    {
        CrashReportSender = crashReportSender;
    }

    internal ICrashReportSender CrashReportSender
    {
        get;
    }

    protected override void HandleContentProcessExited(ContentProcessExitedEventArgs args)
    {
        // Tabs that are not crash-aware, or that are not found by the token, get the base
        // handling.
        if (FindTabByToken(args.Token) is not CrashAwareTabContentViewModel tab)
        {
            base.HandleContentProcessExited(args);
            return;
        }

        // A crash is recorded against a process only when the exit code is nonzero and the id is
        // known; zero is taken as no process.
        var crashProcessId = args.ExitCode != 0 && args.ProcessId != 0
            ? args.ProcessId
            : (int?)null;

        // The content exited before it had a window, so the crash is recorded and its pending
        // registration is cancelled, leaving nothing half registered.
        if (tab.DockableWindow is null)
        {
            tab.RecordCrash(crashProcessId);
            CancelPendingRegistration(args.Token);
            return;
        }

        // A close was already under way, so even a crash exit just removes the tab and does not
        // relaunch it.
        if (tab.IsHostCloseInFlight)
        {
            tab.RemoveAfterContentExit();
            return;
        }

        if (args.ExitCode == 0)
        {
            tab.RemoveAfterContentExit();
            return;
        }

        // For example, a crash after 60 seconds relaunches the tab, and one after 10 seconds marks
        // it crashed, which keeps a content that fails on start from relaunching over and over.
        if (args.Uptime >= CrashRelaunchMinimumUptime)
        {
            // A tab with no parent list cannot be relaunched and falls through to being marked
            // crashed.
            if (tab.Parent is { } tabsList)
            {
                tab.RecordCrash(crashProcessId);
                // The relaunch is started without being awaited.
                tabsList.RelaunchTabAsync(tab);
                return;
            }
        }

        tab.MarkContentCrashed(crashProcessId);
    }

    protected override void HandlePinnedGuestCrashed(int processId)
    {
        CrashReportSender?.SendReportsForProcess(processId);
    }

    protected override TabsListViewModelBase CreateTabsListViewModel() =>
        new CrashAwareTabsListViewModel(DockableWindowFactory, Logger);

    protected override TabsListViewModelBase CreateTabsListViewModel(IDockableWindowHost host) =>
        new CrashAwareTabsListViewModel(DockableWindowFactory, Logger, host);
}
