using System;

using QuareFen.Presentation.Dialogs;

namespace QuareFen.Presentation.TabbedWindows;

/// <summary>
/// The question asked when a crashed document's tab closes. It names the document that would be
/// closed (<see cref="DocumentTitle"/>).
/// </summary>
public sealed record CrashedTabClose(string DocumentTitle);

/// <summary>
/// The dialogs that the decisions about a crashed tab go through. The owner hands them over and
/// shows them. <see cref="Close"/> keeps or closes a crashed document's tab.
/// <see cref="SaveReport"/> names the place where a crash report is saved.
/// </summary>
public sealed class CrashedTabQuestions
{
    public CrashedTabQuestions(
        IQuestion<CrashedTabClose, CrashedContentCloseChoice> close,
        ISaveFileQuestion<CrashReportFile> saveReport)
    {
        // Both dialogs are required, so a list that has questions can always ask both.
        ArgumentNullException.ThrowIfNull(close);
        ArgumentNullException.ThrowIfNull(saveReport);

        // The owner keeps showing these dialogs; this class only holds them.
        Close = close;
        SaveReport = saveReport;
    }

    public IQuestion<CrashedTabClose, CrashedContentCloseChoice> Close
    {
        get;
    }

    public ISaveFileQuestion<CrashReportFile> SaveReport
    {
        get;
    }
}

/// <summary>
/// A crash report that is about to be saved where the user chooses. <see cref="ProcessId"/>
/// names the process that crashed.
/// </summary>
public sealed record CrashReportFile(int ProcessId);
