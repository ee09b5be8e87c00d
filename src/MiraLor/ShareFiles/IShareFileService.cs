using OfficeSuite.MSConnect.Data;
using QuareFen.MSConnect.Login;

namespace MiraLor.ShareFiles;

/// <summary>
/// Hands a document, or its zip, to the mail client as an attachment.
/// </summary>
public interface IShareFileService
{
    /// <summary>E-mails the local file at <paramref name="path"/>.</summary>
    Task ShareDocumentViaEmail(string path);

    /// <summary>E-mails the local file at <paramref name="path"/>, zipped.</summary>
    Task ShareZippedDocumentViaEmail(string path);

    /// <summary>E-mails a copy of the drive file, downloaded for <paramref name="user"/>; when null, for the session's signed-in user, or through its public link when nobody is signed in.</summary>
    Task ShareDriveFile(User? user, FileId fileId, string name);

    /// <summary>E-mails a zip of the drive file, downloaded for <paramref name="user"/>; when null, for the session's signed-in user, or through its public link when nobody is signed in.</summary>
    Task ZipAndEmailDriveFile(User? user, FileId fileId, string name);

    /// <summary>E-mails a zip of the drive file opened through its shared link, downloaded for the session's signed-in user, or through the link when nobody is signed in.</summary>
    Task ZipAndEmailSharedLink(FileId fileId, string name);
}
