using System.IO.Compression;
using MiraLor.FileSystemIO;
using OfficeSuite.MSConnect.Data;
using OfficeSuite.MSConnect.FileTransfer;
using QuareFen.MSConnect;
using QuareFen.MSConnect.Login;
using QuareFen.Windows;

namespace MiraLor.ShareFiles;

/// <summary>
/// Hands documents to the mail client: a local file as it is, or a zip of it, or a drive file
/// first downloaded into a new temporary folder, which is deleted once the mail client has it.
/// A drive file passed without a user is downloaded with the rights of whoever is signed in to
/// the session, or through its public link when nobody is.
/// </summary>
public sealed class ShareFileService : IShareFileService
{
    private readonly IHttpFileTransfer fileTransfer;
    private readonly IUserProvider userProvider;
    private readonly IDataShareService mailClient;
    private readonly IFileSystem fileSystem;

    /// <summary>Downloads through <paramref name="fileTransfer"/> for the user of <paramref name="userProvider"/> and mails through <paramref name="mailClient"/>.</summary>
    public ShareFileService(IHttpFileTransfer fileTransfer, IUserProvider userProvider, IDataShareService mailClient, IFileSystem fileSystem)
    {
        ArgumentNullException.ThrowIfNull(fileTransfer);
        ArgumentNullException.ThrowIfNull(userProvider);
        ArgumentNullException.ThrowIfNull(mailClient);
        ArgumentNullException.ThrowIfNull(fileSystem);
        this.fileTransfer = fileTransfer;
        this.userProvider = userProvider;
        this.mailClient = mailClient;
        this.fileSystem = fileSystem;
    }

    /// <inheritdoc />
    public Task ShareDocumentViaEmail(string path)
    {
        ArgumentException.ThrowIfNullOrEmpty(path);
        return mailClient.ShareFileAsync(path, Path.GetFileName(path));
    }

    /// <inheritdoc />
    public Task ShareZippedDocumentViaEmail(string path)
    {
        ArgumentException.ThrowIfNullOrEmpty(path);
        return InTemporaryFolder(folder => MailZipped(path, Path.GetFileName(path), folder));
    }

    /// <inheritdoc />
    public Task ShareDriveFile(User? user, FileId fileId, string name) =>
        InTemporaryFolder(async folder => await mailClient.ShareFileAsync(await Download(user, fileId, name, folder), name));

    /// <inheritdoc />
    public Task ZipAndEmailDriveFile(User? user, FileId fileId, string name) =>
        InTemporaryFolder(async folder => await MailZipped(await Download(user, fileId, name, folder), name, folder));

    /// <inheritdoc />
    public Task ZipAndEmailSharedLink(FileId fileId, string name) => ZipAndEmailDriveFile(null, fileId, name);

    private async Task InTemporaryFolder(Func<string, Task> share)
    {
        var folder = fileSystem.CreateTempDirectory();
        try
        {
            await share(folder);
        }
        finally
        {
            await fileSystem.DeleteDirectoryAsync(folder);
        }
    }

    private async Task<string> Download(User? user, FileId fileId, string name, string folder)
    {
        ArgumentNullException.ThrowIfNull(fileId);
        var path = fileSystem.Combine(folder, fileSystem.GetValidFileName(name));
        // The file id carries its own account; without a user, the session's signed-in one asks for it.
        user ??= userProvider.User is { IsLogged: true } signedIn ? signedIn : null;
        await fileTransfer.DownloadAsync(fileId, user, path, CancellationToken.None);
        return path;
    }

    private Task MailZipped(string path, string name, string folder)
    {
        // The zip is named after the document and holds it under its own name.
        var zipPath = fileSystem.Combine(folder, fileSystem.GetValidFileName(Path.GetFileNameWithoutExtension(name)) + ".zip");
        using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            zip.CreateEntryFromFile(path, Path.GetFileName(path));
        return mailClient.ShareFileAsync(zipPath, name);
    }
}
