#nullable enable

using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.DockHost.Presentation;
using QuareFen.Docking.Shared;

namespace QuareFen.Presentation.TabbedWindows;

/// <summary>A tab content that can tell it has crashed and offer to reload it.</summary>
public partial class CrashAwareTabContentViewModel : TabContentViewModelBase
{
    private int? crashProcessId;

    /// <summary>Creates a tab content.</summary>
    public CrashAwareTabContentViewModel()
    {
    }

    /// <summary>Creates a tab content with a defined unique id.</summary>
    /// <param name="id">The id of the tab content.</param>
    public CrashAwareTabContentViewModel(Guid id) : base(id)
    {
    }

    /// <summary>True once the tab content has crashed.</summary>
    [ObservableProperty]
    public partial bool IsContentCrashed { get; private set; }

    /// <summary>The process id of the crash report; null when there is no crash report.</summary>
    public int? CrashProcessId
    {
        get => crashProcessId;
        internal set
        {
            crashProcessId = value;
            // Both commands can run only while a crash report exists, so they must re-query
            // CanExecute whenever the id changes.
            SendCrashReportCommand.NotifyCanExecuteChanged();
            ExportCrashReportCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Records a crash on the tab content and, when there is a crash report, on its relaunch arguments.
    /// </summary>
    internal void RecordCrash(int? crashProcessId)
    {
        CrashProcessId = crashProcessId;
        if (crashProcessId is { } processId)
        {
            // The process id is written into the relaunch arguments so that a relaunched tab still
            // refers to its crash report.
            CommandLine = CrashRelaunchArguments.AppendTo(CommandLine, processId);
        }
    }

    /// <summary>
    /// Detaches the window and marks this tab content crashed with the given crash report.
    /// </summary>
    internal void MarkContentCrashed(int? crashProcessId)
    {
        // The dead window is detached first, and the tab is flagged crashed only after the crash
        // report is recorded.
        DetachDockableWindow();
        RecordCrash(crashProcessId);
        IsContentCrashed = true;
    }

    /// <inheritdoc />
    protected override void OnDockableWindowAttached(IDockableWindow dockableWindow)
    {
        // After a successful relaunch, the crash arguments are removed so that a later relaunch
        // does not point at an old report.
        base.OnDockableWindowAttached(dockableWindow);

        // Drop the crash relaunch arguments once a window is attached.
        CommandLine = CrashRelaunchArguments.RemoveFrom(CommandLine);
    }

    /// <inheritdoc />
    public override async Task<bool> TryClose()
    {
        // A tab that has not crashed, or has no crash-aware parent with a place to ask questions,
        // closes the ordinary way without prompting.
        if (!IsContentCrashed ||
            Parent is not CrashAwareTabsListViewModel tabsList ||
            tabsList.Questions == null)
        {
            return await base.TryClose();
        }

        // The crashed tab is selected first so the question appears while that tab is in view.
        tabsList.SelectedTab = this;

        switch (await tabsList.AskToCloseCrashedTabAsync(new CrashedTabClose(Title)))
        {
            case CrashedContentCloseChoice.Restore:
                // The reload is started without being awaited, and false keeps the tab open while
                // it reloads.
                ReloadAfterCrashCommand.ExecuteAsync(null);
                return false;
            case CrashedContentCloseChoice.Close:
                return await base.TryClose();
            default:
                // Any other answer, such as dismissing the question, leaves the tab open.
                return false;
        }
    }

    [RelayCommand]
    private async Task ReloadAfterCrash()
    {
        // The command does nothing unless the tab is crashed and has a parent to relaunch it.
        if (!IsContentCrashed || Parent is not { } tabsList)
        {
            return;
        }

        // The crashed flag is cleared before relaunching, so a second invocation during the
        // relaunch returns early.
        IsContentCrashed = false;
        await tabsList.RelaunchTabAsync(this);
    }

    [RelayCommand(CanExecute = nameof(HasCrashReport))]
    private void SendCrashReport()
    {
        if (CrashProcessId is not { } processId)
        {
            return;
        }

        (Parent?.Owner as CrashAwareWindowsListViewModel)?.CrashReportSender?.SendReportsForProcess(processId);

        // The report has been handed over to the sender: this content no longer owns it.
        CrashProcessId = null;
        // Once the report has been sent, the crash arguments no longer apply and are removed.
        CommandLine = CrashRelaunchArguments.RemoveFrom(CommandLine);
    }

    [RelayCommand(CanExecute = nameof(HasCrashReport))]
    private async Task ExportCrashReportAsync()
    {
        if (CrashProcessId is not { } processId ||
            Parent is not CrashAwareTabsListViewModel tabsList ||
            (tabsList.Owner as CrashAwareWindowsListViewModel)?.CrashReportSender is not { } sender)
        {
            return;
        }

        var destination = await tabsList.AskWhereToSaveCrashReportAsync(new CrashReportFile(processId));

        // A null destination means no location was chosen, and nothing is saved; the crash report
        // stays with this tab, so it can still be sent or exported later.
        if (destination != null)
        {
            sender.SaveReportsForProcess(processId, destination);
        }
    }

    private bool HasCrashReport => CrashProcessId != null;
}
