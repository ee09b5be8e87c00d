using QuareFen.Presentation.Sharing;
using OfficeSuite.MSConnect.Data;

namespace QuareFen.Presentation.RecentFiles;

/// <summary>The dialogs the recent files panel shows. Every method completes when the user has finished the dialog.</summary>
public interface IRecentFilesDialogs
{
    /// <summary>
    /// Completes once the user has dismissed the error.
    /// </summary>
    Task ShowGenericErrorAsync();

    /// <summary>
    /// Completes once the user has dismissed the no connection error.
    /// </summary>
    Task ShowNoConnectionErrorAsync();

    /// <summary>For a local path; one of the share answers.</summary>
    Task<ShareFileAnswer> ShowShareLocalFileAsync(string path);

    /// <summary>For a drive file; the answers include signing in.</summary>
    Task<ShareFileAnswer> ShowShareDriveFileAsync(FileId id);
}
