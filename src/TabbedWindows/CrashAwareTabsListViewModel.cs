using System;
using System.Threading.Tasks;

using QuareFen.Core.Contracts.Interfaces;
using QuareFen.DockHost.Presentation;

namespace QuareFen.Presentation.TabbedWindows;

/// <summary>
/// A tab strip whose tabs are <see cref="CrashAwareTabContentViewModel"/>s. A tab whose content
/// failed to launch is marked crashed. The questions about a crashed tab go through
/// <see cref="Questions"/>.
/// </summary>
public class CrashAwareTabsListViewModel : TabsListViewModelBase
{
    /// <summary>
    /// Used by the windows list when it creates a list with no host window.
    /// </summary>
    public CrashAwareTabsListViewModel(IDockableWindowFactory dockableWindowFactory, ILogger logger)
        : base(dockableWindowFactory, logger)
    { }

    /// <summary>
    /// Creates the list for the tabs of the given host window.
    /// </summary>
    public CrashAwareTabsListViewModel(
        IDockableWindowFactory dockableWindowFactory,
        ILogger logger,
        IDockableWindowHost hostWindow)
        : base(dockableWindowFactory, logger, hostWindow)
    { }

    /// <summary>
    /// The dialogs that the decisions about a crashed tab go through: the question about closing
    /// the tab, and the save dialog that a crash report is offered through. <c>null</c> for a list
    /// that shows none.
    /// </summary>
    public CrashedTabQuestions Questions
    {
        get;
        set;
    }

    #region TabsListViewModelBase

    /// <summary>
    /// Every tab this list creates is crash-aware, so the crash handling below reaches all of them.
    /// </summary>
    protected override TabContentViewModelBase CreateTabViewModel(Guid id) =>
        new CrashAwareTabContentViewModel(id);

    public override void HandleContentLaunchFailed(TabContentViewModelBase tab)
    {
        // A tab of another kind keeps the base handling.
        if (tab is not CrashAwareTabContentViewModel crashAware)
        {
            base.HandleContentLaunchFailed(tab);
            return;
        }

        // The tab's own CrashProcessId is passed back in, so a failed launch keeps whatever crash
        // it had already recorded.
        crashAware.MarkContentCrashed(crashAware.CrashProcessId);
    }

    #endregion

    #region User questions

    /// <summary>
    /// Asks, through <see cref="Questions"/>, what to do with a crashed document's tab when it
    /// closes.
    /// </summary>
    /// <remarks>
    /// The answer is always <see cref="CrashedContentCloseChoice.Cancel"/> when no questions are
    /// wired, or when the question itself fails.
    /// </remarks>
    internal async Task<CrashedContentCloseChoice> AskToCloseCrashedTabAsync(CrashedTabClose question)
    {
        // A dialog failure must not escape into the close path, so it becomes the same answer as
        // having no dialogs.
        try
        {
            // Cancel keeps the tab open, so a crashed tab never closes without an answer.
            return Questions is null
                ? CrashedContentCloseChoice.Cancel
                : await Questions.Close.AskAsync(question);
        }
        catch (Exception exception)
        {
            Logger.LogWarn($"[TabbedWindows] The crashed-tab close prompt could not be shown: {exception}");
            return CrashedContentCloseChoice.Cancel;
        }
    }

    /// <summary>
    /// Asks, through <see cref="Questions"/>, where to save a crash report. The result is the
    /// path that was chosen. It is <c>null</c> when no questions are wired, when the dialog was
    /// declined, or when the dialog could not be shown.
    /// </summary>
    internal async Task<string> AskWhereToSaveCrashReportAsync(CrashReportFile file)
    {
        // As with the close question, every failure turns into a null path and no report is saved.
        try
        {
            return Questions is null
                ? null
                : await Questions.SaveReport.AskAsync(file);
        }
        catch (Exception exception)
        {
            Logger.LogWarn(
                $"[TabbedWindows] The crash report of process {file.ProcessId} could not be offered for saving: {exception}");
            return null;
        }
    }

    #endregion
}
