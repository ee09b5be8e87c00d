using OfficeSuite.MSConnect.Data;
using QuareFen.MSConnect.Login;
using QuareFen.MSConnect;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The shared with me page: the shared roots at the top, and the folders inside them under
/// <c>FilesList</c>.
/// </summary>
public sealed class MSConnectSharedWithMeSource : MSConnectFolderSource
{
    /// <param name="msConnectService">The signed-in account; its client runs the calls.</param>
    /// <param name="itemFactory">Builds the in-app items from the MSConnect listings.</param>
    /// <param name="kinds">Which wanted file types to keep.</param>
    public MSConnectSharedWithMeSource(IMSConnectService msConnectService, CloudFileItemFactory itemFactory, CloudFileKinds kinds)
        : base(msConnectService, itemFactory, kinds)
    {
    }

    /// <inheritdoc />
    protected override async Task<IPager<FileResult>> GetPageAsync(User user, CloudFolderCrumb folder, int pageSize, string? cursor, CancellationToken cancellationToken)
    {
        // At the root only the shared folders are listed; inside one, the folder is listed under
        // its owner's account and key.
        return folder.IsRoot
            ? await Api.FilesListSharedWithMe(user.Account, user.Token, new ListSharedFilesRequest
            {
                Options = new ListOptions { Cursor = cursor, Size = pageSize },
                DirsOrFiles = DirsOrFiles.Dirs,
            }, cancellationToken)
            : await Api.FilesList(user.Account, user.Token, folder.Account, folder.Key, pageSize, cursor, cancellationToken);
    }
}
