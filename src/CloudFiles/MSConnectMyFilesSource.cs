using OfficeSuite.MSConnect.Data;
using QuareFen.MSConnect.Login;
using QuareFen.MSConnect;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The user's own TelreZo: one folder's pages from <c>FilesList</c>, with delete and rename on the account.
/// </summary>
public sealed class MSConnectMyFilesSource : MSConnectFolderSource, ICloudMyFilesSource
{
    /// <summary>
    /// The root of the user's own drive is listed with an empty key under the user's own account.
    /// </summary>
    private const string RootKey = "";

    private readonly IMSConnectService msConnectService;

    /// <param name="msConnectService">The signed-in account; its client runs the calls.</param>
    /// <param name="itemFactory">Builds the in-app items from the MSConnect listings.</param>
    /// <param name="kinds">Which wanted file types to keep.</param>
    public MSConnectMyFilesSource(IMSConnectService msConnectService, CloudFileItemFactory itemFactory, CloudFileKinds kinds)
        : base(msConnectService, itemFactory, kinds)
    {
        this.msConnectService = msConnectService;
    }

    /// <inheritdoc />
    public Task DeleteAsync(CloudFileItem item, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(item);

        User user = msConnectService.User;
        return Api.Delete(user.Account, user.Token, item.FileId.Key, cancellationToken);
    }

    /// <inheritdoc />
    public Task RenameAsync(CloudFileItem item, string newName, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentException.ThrowIfNullOrEmpty(newName);

        // The service keeps a folder's name with its closing "/".
        string name = item.IsFolder ? newName + "/" : newName;

        User user = msConnectService.User;
        return Api.Rename(user.Account, user.Token, item.FileId.Key, name, cancellationToken);
    }

    /// <inheritdoc />
    protected override async Task<IPager<FileResult>> GetPageAsync(User user, CloudFolderCrumb folder, int pageSize, string? cursor, CancellationToken cancellationToken)
    {
        // A root crumb may carry no account or key of its own, so the signed-in user's are used
        // for it.
        string account = folder.IsRoot ? user.Account : folder.Account;
        string key = folder.IsRoot ? RootKey : folder.Key;

        // The caller's account and token authorize the call, while the separate account and key
        // say whose folder is listed.
        return await Api.FilesList(user.Account, user.Token, account, key, pageSize, cursor, cancellationToken);
    }
}
