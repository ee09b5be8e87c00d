using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.IssueReporting;
using QuareFen.Localization.Resources;
using QuareFen.Presentation.Dialogs;

namespace QuareFen.Presentation.IssueReporting
{
    /// <summary>
    /// Shared lifecycle of a defect report dialog and the package behind it.
    ///
    /// The derived viewmodels contribute only the parts that differ between the dialogs: the kind
    /// of report, whether the support case field is requested, and whether the report can be saved
    /// to a file before it is sent. Sending and saving run behind a progress bar and can be cancelled.
    /// A successful send also keeps a copy of the package; a failed send leaves the package intact,
    /// so the user can retry, save it to a folder of their own or close the dialog.
    /// </summary>
    public abstract partial class IssueReportViewModel : ObservableObject, IDialogViewModel, IDisposable
    {
        /// <summary>The length of a support case number, the digits following the '#'.</summary>
        private const int SupportCaseLength = 6;
        private readonly IIssueReportService service;
        private readonly IIssueReportFilePicker filePicker;
        private readonly IIssueReportTestHooks testHooks;
        private readonly IIssueReportThrottle throttle;
        private readonly IDialogSession session;
        private readonly CopyIssueReportDocument? copyDocument;
        private CancellationTokenSource? cancellation;
        private string? savedFile;
        private bool saving;
        private bool keepingSentCopy;
        private IssueReportPackage? collected;
        private bool disposed;

        protected IssueReportViewModel(
            IssueReportRequest request,
            IIssueReportService service,
            IIssueReportFilePicker filePicker,
            IIssueReportTestHooks testHooks,
            IIssueReportThrottle throttle,
            IDialogSession session)
        {
            ArgumentNullException.ThrowIfNull(request);
            ArgumentNullException.ThrowIfNull(service);
            ArgumentNullException.ThrowIfNull(filePicker);
            ArgumentNullException.ThrowIfNull(testHooks);
            ArgumentNullException.ThrowIfNull(throttle);
            ArgumentNullException.ThrowIfNull(session);

            this.service = service;
            this.filePicker = filePicker;
            this.testHooks = testHooks;
            this.throttle = throttle;
            this.session = session;
            EntryPoint = request.EntryPoint;
            DocumentName = request.DocumentName;
            copyDocument = request.CopyDocument;
            ReporterEmail = request.ReporterEmail;
        }

        /// <summary>The kind of report this dialog produces.</summary>
        public abstract IssueReportKind Kind { get; }

        /// <summary>Whether the dialog asks for a support case number.</summary>
        public abstract bool HasSupportCaseField { get; }

        /// <summary>Whether the report can be saved to a file before it has been sent.</summary>
        public abstract bool OffersSaveToFileWhileEditing { get; }

        /// <summary>Which screen is open right now, the single thing every state is worked out from.</summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsEditing), nameof(IsWorking), nameof(HasStatus))]
        [NotifyPropertyChangedFor(nameof(IsSuccessful), nameof(HasFailed), nameof(CanRetry))]
        [NotifyPropertyChangedFor(nameof(CanSaveToFile), nameof(CanShowFile), nameof(IsSavingToFile))]
        [NotifyPropertyChangedFor(nameof(CanChooseAnotherLocation))]
        [NotifyPropertyChangedFor(nameof(HasOkButton), nameof(HasCancelButton), nameof(IsOffline))]
        [NotifyPropertyChangedFor(nameof(SimulateSendFailure))]
        public partial IssueReportState State { get; private set; } = IssueReportState.Editing;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(SendCommand))]
        [NotifyPropertyChangedFor(nameof(CanSend), nameof(HasSupportCaseWarning))]
        public partial string SupportCaseNumber { get; set; } = string.Empty;

        [ObservableProperty]
        public partial bool IncludeDocument { get; set; } = true;

        [ObservableProperty]
        public partial int ProgressPercent { get; private set; }

        [ObservableProperty]
        public partial IssueReportStep Step { get; private set; }

        /// <summary>What is being packaged or transmitted, while the dialog works.</summary>
        [ObservableProperty]
        public partial IssueReportPhase Phase { get; private set; }

        public IssueReportEntryPoint EntryPoint { get; }

        /// <summary>The name of the document the defect concerns, or null when none is open.</summary>
        public string? DocumentName { get; }

        /// <summary>The reporter's own email address, when one is signed in.</summary>
        public string? ReporterEmail { get; }

        public bool HasDocument => !string.IsNullOrEmpty(DocumentName);

        public bool IsOffline => !IsConnected;

        /// <summary>Whether the simulation controls are offered.</summary>
        public bool AreTestControlsOffered => testHooks.AreOffered;

        /// <summary>Delays the upload so the send screen is visible; used to exercise it without a network.</summary>
        public bool SimulateSlowSending
        {
            get => testHooks.SlowSending;
            set
            {
                if (testHooks.SlowSending != value)
                {
                    testHooks.SlowSending = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>Makes the upload fail; used to exercise the failure screen.</summary>
        public bool SimulateSendFailure
        {
            get => testHooks.FailSending;
            set
            {
                if (testHooks.FailSending != value)
                {
                    testHooks.FailSending = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Lets the upload go ahead even when the send limit has been reached.
        /// </summary>
        public bool IgnoreSendLimit
        {
            get => testHooks.IgnoreSendLimit;
            set
            {
                if (testHooks.IgnoreSendLimit != value)
                {
                    testHooks.IgnoreSendLimit = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsEditing => State == IssueReportState.Editing;

        public bool IsWorking => State == IssueReportState.Working;

        public bool HasStatus => !IsEditing && !IsWorking;

        public bool IsSuccessful => State is IssueReportState.Sent or IssueReportState.Saved;

        public bool HasFailed => HasStatus && !IsSuccessful;

        /// <summary>Whether the support case field is acceptable as filled in; a report with the field left empty is always sendable.</summary>
        public bool CanSend => !HasSupportCaseField || IsSupportCaseEmpty || SupportCaseDigits(SupportCaseNumber) != null;

        /// <summary>Whether the support case field holds something that is not a support case number, so the user is told before opening one.</summary>
        public bool HasSupportCaseWarning => HasSupportCaseField && !IsSupportCaseEmpty && SupportCaseDigits(SupportCaseNumber) == null;

        public bool CanRetry => State == IssueReportState.SendFailed;

        /// <summary>Whether the support case field holds nothing but white space.</summary>
        private bool IsSupportCaseEmpty => SupportCaseNumber.AsSpan().Trim().Length == 0;

        /// <summary>
        /// After a failed or throttled send, saving to a file stays available even in dialogs that
        /// do not offer it while editing.
        /// </summary>
        public bool CanSaveToFile => (IsEditing && OffersSaveToFileWhileEditing) || State is IssueReportState.SendFailed or IssueReportState.SendThrottled;

        public bool CanShowFile => HasSavedFile && State is IssueReportState.Sent or IssueReportState.Saved;

        public bool IsSavingToFile => State is IssueReportState.Saved or IssueReportState.SaveFailed || (IsWorking && saving);

        public bool CanChooseAnotherLocation => State == IssueReportState.SaveFailed;

        public bool HasOkButton => State is IssueReportState.Sent or IssueReportState.Saved;

        /// <summary>
        /// The Cancel button is hidden during the sent-copy step, because that step cannot be
        /// cancelled.
        /// </summary>
        public bool HasCancelButton => IsEditing || (IsWorking && !keepingSentCopy)
            || State is IssueReportState.SendFailed or IssueReportState.SaveFailed or IssueReportState.SendThrottled;

        public string? SavedFile => savedFile;

        /// <summary>Whether there is a network to reach the recipient over.</summary>
        protected virtual bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

        /// <summary>Whether the package has been saved as a file.</summary>
        private bool HasSavedFile => !string.IsNullOrEmpty(savedFile);

        /// <summary>The six digits of a support case number, tolerating a leading '#'.</summary>
        private static string? SupportCaseDigits(string value)
        {
            // White space is trimmed before and at most one '#' is stripped. For example,
            // " #012345 " gives "012345", while "#12345" (five digits) and "1234567" give null.
            ReadOnlySpan<char> digits = value.AsSpan().Trim();
            if (digits.Length > 0 && digits[0] == '#')
            {
                digits = digits[1..];
            }

            if (digits.Length != SupportCaseLength)
            {
                return null;
            }

            foreach (char digit in digits)
            {
                // Only '0' to '9' count; other Unicode digits are rejected.
                if (!char.IsAsciiDigit(digit))
                {
                    return null;
                }
            }

            return digits.ToString();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the transportation that may still be in flight and the package it may be producing.</summary>
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path releases nothing; only managed resources are held.
            if (!disposing)
            {
                return;
            }

            // Set before cancelling so that an operation resuming after the await sees it in Keep
            // and does not adopt a package.
            disposed = true;
            cancellation?.Cancel();
            cancellation?.Dispose();
            cancellation = null;
            DiscardCollected();
        }

        [RelayCommand(CanExecute = nameof(CanSend))]
        private Task SendAsync() => SubmitUnlessThrottledAsync();

        [RelayCommand]
        private Task RetryAsync() => SubmitUnlessThrottledAsync();

        [RelayCommand]
        private async Task SaveToFileAsync()
        {
            // The picker gets the package held so far, which is null before any collection or
            // after a cancelled run.
            string? destination = await filePicker.PickFileAsync(CreateReport(), collected).ConfigureAwait(true);
            if (string.IsNullOrEmpty(destination))
            {
                return;
            }

            // Read by IsSavingToFile only while working, to mark this run as a save rather than a
            // send.
            saving = true;
            await RunAsync(token => StoreAsync(destination, token), IssueReportState.SaveFailed).ConfigureAwait(true);
        }

        [RelayCommand]
        private void Ok() => session.Close();

        [RelayCommand]
        private void ShowFile()
        {
            if (CanShowFile)
            {
                filePicker.ShowFile(savedFile!);
            }
        }

        [RelayCommand]
        private void Cancel()
        {
            // While working, Cancel only signals the token. The state changes once the operation
            // observes it and RunAsync catches the cancellation.
            if (IsWorking)
            {
                cancellation?.Cancel();
            }
            else
            {
                session.Close();
            }
        }

        /// <summary>
        /// Upload unless the send limit has been reached, in which case the dialog says so instead.
        /// </summary>
        private Task SubmitUnlessThrottledAsync()
        {
            // Cleared so that the working screen of a send is not shown as saving.
            saving = false;

            // The limit is bypassed only when the test controls are offered and the flag is set.
            // The flag alone, with the controls not offered, still throttles.
            if (!throttle.AllowsSending && (!testHooks.AreOffered || !testHooks.IgnoreSendLimit))
            {
                State = IssueReportState.SendThrottled;
                return Task.CompletedTask;
            }

            return RunAsync(SubmitAsync, IssueReportState.SendFailed);
        }

        private async Task SubmitAsync(CancellationToken token)
        {
            // Captured before the await so that Keep can tell a newly produced package from the
            // one passed in. Dispose may null the field while the call runs.
            IssueReportPackage? given = collected;
            IssueReportRun run = await service.SendAsync(CreateReport(), given, CreateProgress(), token).ConfigureAwait(true);
            if (!Keep(run.Package, given))
            {
                return;
            }

            bool sent = run.Result.Outcome == IssueReportOutcome.Completed;
            if (sent)
            {
                throttle.RecordSent();

                // The report has been sent, so keeping its copy is not offered for cancelling.
                keepingSentCopy = true;
                // keepingSentCopy is a plain field, so the change is announced by hand.
                OnPropertyChanged(nameof(HasCancelButton));

                // The copy is saved with CancellationToken.None and cannot be stopped, which is
                // why the Cancel button is hidden until it finishes.
                savedFile = await KeepSentCopyAsync().ConfigureAwait(true);
                keepingSentCopy = false;
            }

            // An outcome other than Completed, without an exception, also ends as SendFailed with
            // the package kept.
            Settle(sent ? IssueReportState.Sent : IssueReportState.SendFailed);
        }

        private async Task StoreAsync(string destination, CancellationToken token)
        {
            IssueReportPackage? given = collected;
            IssueReportRun run = await service.SaveAsync(CreateReport(), destination, given, CreateProgress(), token).ConfigureAwait(true);
            if (!Keep(run.Package, given))
            {
                return;
            }

            IssueReportResult result = run.Result;
            // The location is taken whatever the outcome, and Settle then announces SavedFile.
            savedFile = result.Location;
            Settle(result.Outcome == IssueReportOutcome.Completed ? IssueReportState.Saved : IssueReportState.SaveFailed);
        }

        /// <summary>
        /// Saves the package that has just been sent into the folder for sent copies. Not being able to
        /// is never reported: the send succeeded and that is what the dialog is about.
        /// </summary>
        private async Task<string?> KeepSentCopyAsync()
        {
            string? folder = filePicker.SentCopyFolder;
            if (string.IsNullOrEmpty(folder) || collected is null)
            {
                return null;
            }

            try
            {
                // The copy is named after the package with ".zip" appended, inside the folder for
                // sent copies.
                string destination = Path.Combine(folder, collected.Name + ".zip");
                IssueReportRun run = await service.SaveAsync(CreateReport(), destination, collected, null, CancellationToken.None).ConfigureAwait(true);
                // Only a completed save yields a path. Anything else leaves SavedFile empty
                // without telling the user.
                return run.Result.Outcome == IssueReportOutcome.Completed ? run.Result.Location : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Runs sending or saving behind the progress bar, and decides the closing state.</summary>
        private async Task RunAsync(Func<CancellationToken, Task> operation, IssueReportState whenItThrows)
        {
            // A cancelled source cannot be reset, so every run gets a new one and the previous one
            // is disposed.
            cancellation?.Dispose();
            cancellation = new CancellationTokenSource();
            ProgressPercent = 0;
            State = IssueReportState.Working;

            try
            {
                await operation(cancellation.Token).ConfigureAwait(true);
            }
            catch (OperationCanceledException)
            {
                // Nothing is kept of a package whose work has been stopped.
                DiscardCollected();
                // A cancelled run returns to editing with no package, so the next attempt collects
                // everything again.
                State = IssueReportState.Editing;
            }
            catch (Exception)
            {
                // Any other exception settles into the caller's failure state and keeps the held
                // package, so retrying or saving can reuse it.
                Settle(whenItThrows);
            }
        }

        /// <summary>What this dialog asks for, as shaped for collection and transportation.</summary>
        private IssueReport CreateReport()
        {
            // The document is only asked for when the user includes it and one is open.
            bool includeDocument = IncludeDocument && HasDocument;
            // When the field does not hold a valid number, the trimmed text is passed as typed. A
            // save while editing is not gated by CanSend, so it can carry such text.
            return new IssueReport(
                Kind,
                string.Empty,
                SupportCaseDigits(SupportCaseNumber) ?? SupportCaseNumber.Trim(),
                includeDocument,
                includeDocument ? DocumentName : null,
                includeDocument ? copyDocument : null,
                EntryPoint,
                ReporterEmail);
        }

        /// <summary>
        /// Progress is created per call, so callbacks are posted to the context captured at that
        /// point, the dialog's thread when called from a command.
        /// </summary>
        private IProgress<IssueReportProgress> CreateProgress() => new Progress<IssueReportProgress>(step =>
        {
            // Rounded to even at the midpoint: a fraction of 0.125 gives 12, 0.375 gives 38.
            ProgressPercent = (int)Math.Round(step.Fraction * 100);
            Phase = step.Phase;
            Step = step.Step;
        });

        /// <summary>
        /// Takes ownership of the package just produced, unless the dialog was closed while it was being
        /// collected, in which case the package is thrown away rather than left behind.
        /// </summary>
        private bool Keep(IssueReportPackage? package, IssueReportPackage? given)
        {
            // The dialog was closed while the package was being produced. Only a package other
            // than the one passed in is discarded here. The one passed in was the held package,
            // which Dispose has already discarded.
            if (disposed)
            {
                if (!ReferenceEquals(package, given))
                {
                    service.Discard(package);
                }

                return false;
            }

            collected = package;
            return true;
        }

        /// <summary>Discards the package held for this dialog, if any.</summary>
        private void DiscardCollected()
        {
            if (collected is not null)
            {
                service.Discard(collected);
                collected = null;
            }
        }

        /// <summary>Settles the dialog into its closing state.</summary>
        private void Settle(IssueReportState finished)
        {
            State = finished;
            OnPropertyChanged(nameof(SavedFile));
        }
    }
}
