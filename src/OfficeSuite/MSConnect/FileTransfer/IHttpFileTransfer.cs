using OfficeSuite.MSConnect.Data;
using QuareFen.MSConnect.Login;

namespace OfficeSuite.MSConnect.FileTransfer;

/// <summary>
/// Moves files to the drive and shares them.
/// </summary>
public interface IHttpFileTransfer
{
    /// <summary>Uploads the file at <paramref name="path"/>, under its file name, into a folder of the user's drive.</summary>
    /// <param name="path">The local file.</param>
    /// <param name="folderKey">The key of the folder; the root folder's is empty.</param>
    /// <param name="user">The signed-in user.</param>
    /// <param name="progress">Told the percentage sent.</param>
    /// <param name="cancellationToken">Stops the upload.</param>
    Task<FileResult> UploadAsync(string path, string folderKey, User user, IProgress<int> progress, CancellationToken cancellationToken);

    /// <summary>Shares the user's item through its link, under the account's default alias, with the access a new link gets.</summary>
    Task ShareInDefaultAliasAsync(FileId file, User user);

    /// <summary>Downloads a file of the drive to <paramref name="path"/>.</summary>
    /// <param name="file">The file.</param>
    /// <param name="user">The signed-in user; null downloads through the file's public link.</param>
    /// <param name="path">Where the copy is written; no file is there yet.</param>
    /// <param name="cancellationToken">Stops the download.</param>
    Task DownloadAsync(FileId file, User? user, string path, CancellationToken cancellationToken);
}
