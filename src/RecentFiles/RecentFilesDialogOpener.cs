/*
 * Shows the error notices and the share dialog for recent files through injected dialog services.
 * Both share methods build a ShareFileRequest, one from a local path and one from a drive file id.
 * Each then goes through one private helper that turns a SignIn answer into running the account
 * sign-in.
 */
using System.Threading.Tasks;
using QuareFen.Presentation.Activation;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Presentation.Sharing;
using OfficeSuite.MSConnect.Data;

namespace QuareFen.Presentation.RecentFiles;

/// <summary>
/// Opens the dialogs relevant to <c>RecentPage</c>.
/// </summary>
public sealed class RecentFilesDialogOpener : IRecentFilesDialogs
{
    private readonly IAnsweringDialog<ShareFileAdvancedViewModel, ShareFileAnswer, ShareFileRequest> shareDialog;
    private readonly INotice<GenericError> genericError;
    private readonly INotice<NoConnectionError> noConnectionError;
    private readonly IAccountSignIn accountSignIn;

    public RecentFilesDialogOpener(
            IAnsweringDialog<ShareFileAdvancedViewModel, ShareFileAnswer, ShareFileRequest> shareDialog,
            INotice<GenericError> genericError,
            INotice<NoConnectionError> noConnectionError,
            IAccountSignIn accountSignIn)
    {
        // Each dependency is checked here, so a null argument throws ArgumentNullException at
        // construction instead of later when a dialog is opened.
        ArgumentNullException.ThrowIfNull(shareDialog);
        ArgumentNullException.ThrowIfNull(genericError);
        ArgumentNullException.ThrowIfNull(noConnectionError);
        ArgumentNullException.ThrowIfNull(accountSignIn);

        this.shareDialog = shareDialog;
        this.genericError = genericError;
        this.noConnectionError = noConnectionError;
        this.accountSignIn = accountSignIn;
    }

    /// <summary>
    /// Each call shows a new GenericError instance.
    /// </summary>
    public Task ShowGenericErrorAsync() => genericError.ShowAsync(new GenericError());

    public Task ShowNoConnectionErrorAsync() => noConnectionError.ShowAsync(new NoConnectionError());

    public Task<ShareFileAnswer> ShowShareLocalFileAsync(string path)
        => ShowShareDialogAsync(ShareFileRequest.ForLocalFile(path));

    public Task<ShareFileAnswer> ShowShareDriveFileAsync(FileId id)
        => ShowShareDialogAsync(ShareFileRequest.ForDriveFile(id));

    private async Task<ShareFileAnswer> ShowShareDialogAsync(ShareFileRequest request)
    {
        // ConfigureAwait(true) resumes on the captured synchronization context, if there is one,
        // before the answer is checked and sign-in starts.
        ShareFileAnswer answer = await shareDialog.ShowAsync(request).ConfigureAwait(true);

        if (answer == ShareFileAnswer.SignIn)
        {
            // The user has to sign in first. Run the sign-in and report None.
            await accountSignIn.SignInAsync().ConfigureAwait(true);
            // Callers never receive SignIn from this helper: after sign-in they get None, not the
            // result of a share.
            return ShareFileAnswer.None;
        }

        return answer;
    }
}
