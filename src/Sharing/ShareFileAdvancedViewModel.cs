/*
 * Runs the share dialog for one file. A request names either a drive file, whose sharing data
 * OpenAsync loads, or a local file, which Save copies into a new temporary folder, uploads to the
 * root folder, shares in the default alias and then shows as a link. Observable properties carry
 * the saving, cancelling and progress state, and the Save and Cancel commands are enabled
 * according to these flags and the file name. A Cancel press during an upload cancels saveCts and
 * sets cancelRequested, which Save's cancellation handler reads to decide whether to close the
 * session. Dispose unhooks the SignedIn handler that keeps the user's name and alias current.
 */
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GenericError = QuareFen.Presentation.MessageBoxes.GenericError;
using QuareFen.Clipboard;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.MSConnect;
using QuareFen.MSConnect.EventArguments;
using QuareFen.MSConnect.Login;
using QuareFen.Presentation.Activation;
using QuareFen.Presentation.Dialogs;
using QuareFen.Telemetry;
using QuareFen.Windows;
using MiraLor.FileSystemIO;
using OfficeSuite.MSConnect.Data;
using OfficeSuite.MSConnect.Exceptions;
using OfficeSuite.MSConnect.FileTransfer;

namespace QuareFen.Presentation.Sharing
{
    public sealed partial class ShareFileAdvancedViewModel : ShareFileViewModel, IDialogViewModel<ShareFileAnswer>, IDisposable
    {
        private readonly ShareFileRequest request;
        private readonly IDialogSession<ShareFileAnswer> session;
        private readonly IAccountSignInAvailability signInAvailability;
        private readonly IFileSystem fileSystem;
        private readonly IHttpFileTransfer fileTransfer;
        private readonly INotice<DriveFileAlreadyExists> driveFileAlreadyExists;
        private readonly ITelemetry telemetry;

        /// <summary>The key of the folder uploads go to: the account's root folder, whose key is empty.</summary>
        private const string RootFolderKey = "";

        /// <summary>
        /// Cancelled by Cancel during an upload and by Dispose. It is never replaced, so any token
        /// it has cancelled stays cancelled for the rest of the view model's life.
        /// </summary>
        private readonly CancellationTokenSource saveCts = new();
        /// <summary>
        /// Set only by a Cancel press during a save. Save's cancellation handler uses it to tell
        /// that press apart from a cancellation that comes from Dispose.
        /// </summary>
        private bool cancelRequested;

        /// <summary>
        /// Set in the constructor only for local-file requests, and Save copies from it.
        /// </summary>
        private string? filePath;

        /// <summary>
        /// Each change re-checks CanSave, so an empty or whitespace-only name disables Save.
        /// </summary>
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        public partial string FileNameWithoutExtension { get; set; } = string.Empty;

        /// <summary>
        /// Kept apart from the editable name with its leading dot, as Path.GetExtension returns it.
        /// Save adds it back after cleaning the name.
        /// </summary>
        public string FileExtension { get; private set; } = string.Empty;

        /// <summary>
        /// True only for local-file requests, and DeleteUploadCopyAsync deletes a temporary folder
        /// only then.
        /// </summary>
        [ObservableProperty]
        public partial bool IsNewFile { get; private set; }

        [ObservableProperty]
        public partial bool IsUserLogged { get; private set; }

        [ObservableProperty]
        public partial string? UserName { get; private set; }

        [ObservableProperty]
        public partial string? CurrentAlias { get; private set; }

        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        public partial bool IsSaving { get; private set; }

        /// <summary>
        /// Once true, this disables CancelCommand until Save's cancellation handler clears it.
        /// </summary>
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(CancelCommand))]
        public partial bool IsCancelling { get; private set; }

        /// <summary>The percentage of the file uploaded so far.</summary>
        [ObservableProperty]
        public partial int UploadProgress { get; private set; }

        /// <summary>
        /// Read again on each check by the SignIn command's CanExecute.
        /// </summary>
        public bool CanSignIn => signInAvailability.CanSignIn;

        /// <summary>
        /// Dismissing the dialog gives the same answer as Cancel when no save is running.
        /// </summary>
        public ShareFileAnswer ResultWhenDismissed => ShareFileAnswer.None;

        public ShareFileAdvancedViewModel(
            ShareFileRequest request,
            IDialogSession<ShareFileAnswer> session,
            IMSConnectService msConnectService,
            IAccountSignInAvailability signInAvailability,
            IFileSystem fileSystem,
            IHttpFileTransfer fileTransfer,
            IDataShareService dataShareService,
            IClipboard clipboard,
            INotice<GenericError> genericError,
            INotice<DriveFileAlreadyExists> driveFileAlreadyExists,
            TimeProvider timeProvider,
            ILogger logger,
            ITelemetry telemetry)
            : base(msConnectService, dataShareService, clipboard, genericError, timeProvider, logger)
        {
            ArgumentNullException.ThrowIfNull(request);
            ArgumentNullException.ThrowIfNull(session);
            ArgumentNullException.ThrowIfNull(signInAvailability);
            ArgumentNullException.ThrowIfNull(fileSystem);
            ArgumentNullException.ThrowIfNull(fileTransfer);
            ArgumentNullException.ThrowIfNull(driveFileAlreadyExists);
            ArgumentNullException.ThrowIfNull(telemetry);

            this.request = request;
            this.session = session;
            this.signInAvailability = signInAvailability;
            this.fileSystem = fileSystem;
            this.fileTransfer = fileTransfer;
            this.driveFileAlreadyExists = driveFileAlreadyExists;
            this.telemetry = telemetry;

            // Takes the user state at construction, and OnSignedIn refreshes it after a later
            // sign-in.
            IsUserLogged = msConnectService.User.IsLogged;
            UserName = msConnectService.User.Name;
            CurrentAlias = msConnectService.User.CurrentAlias;

            // The service keeps a reference to this view model until Dispose removes the handler.
            this.msConnectService.SignedIn += OnSignedIn;

            // A drive file needs no name editing or copying, so filePath stays null and OpenAsync
            // loads its sharing data instead.
            if (request.DriveFileId is not null)
            {
                IsNewFile = false;
                return;
            }

            // Splits the path into an editable name and a fixed extension, e.g. "C:\docs\My
            // Report.docx" gives "My Report" and ".docx".
            if (request.LocalFilePath is { } localPath)
            {
                filePath = localPath;
                FileNameWithoutExtension = Path.GetFileNameWithoutExtension(localPath);
                FileExtension = Path.GetExtension(localPath);
                IsNewFile = true;
            }
        }

        /// <summary>
        /// Only drive files have sharing data to load. For a local file the dialog starts at the
        /// name editor, and the method returns a finished task.
        /// </summary>
        public override Task OpenAsync()
        {
            if (request.DriveFileId is { } fileId)
            {
                return LoadSharedDataAsync(fileId);
            }

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            msConnectService.SignedIn -= OnSignedIn;

            // Cancels an upload still running so it does not outlive the dialog; the catch block
            // then sees cancelRequested as false, even after a Cancel press, and does not close
            // the session that went with the dialog.
            cancelRequested = false;
            saveCts.Cancel();
            saveCts.Dispose();
        }

        protected override void OnLinkSent() => session.Close(ShareFileAnswer.None);

        [RelayCommand(CanExecute = nameof(CanSave))]
        private async Task Save()
        {
            // Set first, so Save is disabled at once and a second press cannot start a parallel
            // save.
            IsSaving = true;

            string fileName = FileNameWithoutExtension + FileExtension;

            // The length check covers the typed name plus extension, before any cleaning. On
            // failure the name stays as typed.
            if (!Validations.IsNameLengthValid(fileName))
            {
                await genericError.ShowAsync(new GenericError(GenericError.Keys.InvalidFileNameTooLong));
                IsSaving = false;
                return;
            }

            // Cleaning runs in order: the library's invalid-character replacement, then quotes,
            // then each run of whitespace becomes one underscore, so "My  Report 2" becomes
            // "My_Report_2".
            string newFileName = OfficeSuite.MSConnect.Validations.ReplaceInvalidChars(FileNameWithoutExtension);
            newFileName = newFileName.Replace('"', '_');
            newFileName = Regex.Replace(newFileName, @"\s+", "_");

            // Writing the name back shows the cleaned form in the editor and re-checks CanSave.
            FileNameWithoutExtension = newFileName;
            fileName = newFileName + FileExtension;

            string tempPath;

            try
            {
                // The upload copy sits in a new temporary folder, under the cleaned name, so
                // deleting it never touches the original file.
                tempPath = fileSystem.Combine(
                    fileSystem.CreateTempDirectory(),
                    fileSystem.GetValidFileName(fileName));
                fileSystem.CopyFile(filePath!, tempPath);
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException or IOException or PathTooLongException or DirectoryNotFoundException)
            {
                IsSaving = false;
                await genericError.ShowAsync(new GenericError(GenericError.Keys.Failed));
                return;
            }

            FileResult result;

            try
            {
                // Progress<int> captures the synchronization context when it is created, so its
                // reports set UploadProgress on the UI thread.
                IProgress<int> progress = new Progress<int>(p => UploadProgress = p);

                // Each await resumes on the caller's context, so the rest of this method, including
                // the property setters that notify the view, runs on the UI thread.
                result = await fileTransfer.UploadAsync(tempPath, RootFolderKey, msConnectService.User, progress, saveCts.Token);
                // Runs only after a successful upload, using the ID it returned, and its failures
                // reach the same handlers.
                await fileTransfer.ShareInDefaultAliasAsync(result.ID, msConnectService.User);
            }
            catch (OperationCanceledException)
            {
                // Clearing both flags enables Save and Cancel again when the dialog stays open.
                IsSaving = false;
                IsCancelling = false;
                await DeleteUploadCopyAsync(tempPath);

                // Only a Cancel press closes the dialog here.
                if (cancelRequested)
                {
                    session.Close(ShareFileAnswer.None);
                }

                return;
            }
            catch (ResponseException ex) when (ex.Code is ResponseErrorCode.DrivFileAlreadyExists)
            {
                IsSaving = false;
                await DeleteUploadCopyAsync(tempPath);
                await driveFileAlreadyExists.ShowAsync(new DriveFileAlreadyExists());
                return;
            }
            catch (ServerException ex) when (ex.ServerError is ServerError.Unauthorized or ServerError.NotLogged)
            {
                IsSaving = false;

                // Marks the user as signed out in both the service and the view.
                msConnectService.User.Set(User.NotLogged);
                IsUserLogged = false;
                await DeleteUploadCopyAsync(tempPath);

                await genericError.ShowAsync(new GenericError(GenericError.Keys.NotLogged));
                return;
            }
            catch (Exception ex) when (ex is ResponseException or ServerException or HttpRequestException or WebException)
            {
                IsSaving = false;
                await DeleteUploadCopyAsync(tempPath);
                await genericError.ShowAsync(new GenericError(GenericError.Keys.Failed));
                return;
            }
            finally
            {
                // Runs on every exit, including failures not caught above, so the view always
                // learns the transfer ended.
                IsSaving = false;
            }

            // Reached only on success, since each handler above returns.
            telemetry.Track(new SharingLinkCreated());

            // Shared in the default alias, the link lets in signed-in people, as a new link does.
            LoadSharedData(result.ID, result.ID.Name, result.URL, ShareAccess.WhenAuthenticated);
            await DeleteUploadCopyAsync(tempPath);
        }

        /// <summary>
        /// Deletes the upload copy's folder once the upload is done, cancelled or refused: each Save
        /// makes a new copy, so nothing would use it again.
        /// </summary>
        private async Task DeleteUploadCopyAsync(string tempPath)
        {
            try
            {
                // Deletes the whole folder that CreateTempDirectory made, found from the copy's
                // path.
                if (IsNewFile)
                {
                    await fileSystem.DeleteDirectoryAsync(fileSystem.GetDirectoryPath(tempPath));
                }
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException or IOException or DirectoryNotFoundException)
            {
                // The link or the notice still tells how the save ended, so a failed cleanup is ignored.
            }
        }

        private bool CanSave() => !IsSaving && !string.IsNullOrWhiteSpace(FileNameWithoutExtension);

        [RelayCommand(CanExecute = nameof(CanCancel))]
        private void Cancel()
        {
            // Disables Cancel at once, so a second press cannot act while the first is handled.
            IsCancelling = true;

            // During an upload, cancelling lets Save's handler clean up and close the dialog.
            // Otherwise the dialog closes directly.
            if (IsSaving)
            {
                cancelRequested = true;
                saveCts.Cancel();
            }
            else
            {
                session.Close(ShareFileAnswer.None);
            }
        }

        private bool CanCancel() => !IsCancelling;

        /// <summary>
        /// Closes the dialog and hands the choice back to the caller through the session's answer.
        /// </summary>
        [RelayCommand]
        private void Email() => session.Close(ShareFileAnswer.Email);

        [RelayCommand]
        private void ZipAndEmail() => session.Close(ShareFileAnswer.ZipAndEmail);

        /// <summary>
        /// Closes the dialog with the SignIn answer.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanSignIn))]
        private void SignIn() => session.Close(ShareFileAnswer.SignIn);

        /// <summary>
        /// Reads the name and alias from the service's current user, not from the event arguments.
        /// </summary>
        private void OnSignedIn(object? sender, UserInfoArgs? e)
        {
            IsUserLogged = true;
            UserName = msConnectService.User.Name;
            CurrentAlias = msConnectService.User.CurrentAlias;
        }
    }
}
