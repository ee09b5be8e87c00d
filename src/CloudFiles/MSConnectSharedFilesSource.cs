using OfficeSuite.MSConnect.Data;
using QuareFen.MSConnect.Login;
using QuareFen.MSConnect;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The shared files page: one flat list of every file shared with the user, by
/// <c>FilesListSharedWithMeRecursive</c>.
/// </summary>
public sealed class MSConnectSharedFilesSource : MSConnectFolderSource
{
    private readonly CloudFileKinds kinds;

    /// <param name="msConnectService">The signed-in account; its client runs the calls.</param>
    /// <param name="itemFactory">Builds the in-app items from the MSConnect listings.</param>
    /// <param name="kinds">Which wanted file types to search for.</param>
    public MSConnectSharedFilesSource(IMSConnectService msConnectService, CloudFileItemFactory itemFactory, CloudFileKinds kinds)
        : base(msConnectService, itemFactory, kinds)
    {
        this.kinds = kinds;
    }

    /// <inheritdoc />
    protected override async Task<IPager<FileResult>> GetPageAsync(User user, CloudFolderCrumb folder, int pageSize, string? cursor, CancellationToken cancellationToken)
    {
        // This source lists one flat result, so only the root crumb is valid here; any other crumb
        // throws.
        if (!folder.IsRoot)
            throw new ArgumentException("A flat list of shared files has no folders to list.", nameof(folder));

        ListSharedFilesRequest request = new()
        {
            Filter = kinds.Extensions.Count > 0 ? new Filter { Suffixes = kinds.Extensions.ToList() } : null,
            Options = new ListOptions { Cursor = cursor, Size = pageSize },
            SortOrder = new SortOrder { Sort = SortNames.Name, Direction = SortDirection.Ascending },
            DirsOrFiles = DirsOrFiles.Files,
        };

        return await Api.FilesListSharedWithMeRecursive(user.Account, user.Token, request, cancellationToken);
    }
}
