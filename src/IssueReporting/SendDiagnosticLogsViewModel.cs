/*
 * An issue report viewmodel for sending diagnostic logs: it passes every dependency, including the
 * dialog session, straight to the IssueReportViewModel base and overrides only three members.
 */
using QuareFen.IssueReporting;

namespace QuareFen.Presentation.IssueReporting
{
    /// <summary>
    /// The issue report that sends the diagnostic logs.
    /// </summary>
    public class SendDiagnosticLogsViewModel : IssueReportViewModel
    {
        public SendDiagnosticLogsViewModel(
            IssueReportRequest request,
            IIssueReportService service,
            IIssueReportFilePicker filePicker,
            IIssueReportTestHooks testHooks,
            IIssueReportThrottle throttle,
            Dialogs.IDialogSession session)
            : base(request, service, filePicker, testHooks, throttle, session)
        {
        }

        public override IssueReportKind Kind => IssueReportKind.SendingLogs;

        /// <summary>
        /// Both flags are fixed to true for this kind.
        /// </summary>
        public override bool HasSupportCaseField => true;

        public override bool OffersSaveToFileWhileEditing => true;
    }
}
