using MiraLor.FileOpening;

namespace MiraLor.Controls.FileMenuWindow.Home;

/// <summary>
/// Opens a document in a tab; the editor recovers it when a saved copy was left for it. Each call
/// is true once the document's window has attached.
/// </summary>
public interface ILocalFileOpener
{
    /// <summary>Opens the document saved at the path.</summary>
    Task<bool> OpenOrRecoverLocalFile(string path);

    /// <summary>Opens the drive file.</summary>
    Task<bool> OpenOrRecoverCloudFile(DriveFile file);

    /// <summary>Opens the drive file <paramref name="fileKey"/> that <paramref name="account"/> shares by link.</summary>
    Task<bool> OpenOrRecoverSharedLink(string account, string fileKey, string name, string ownerName, string access);
}
