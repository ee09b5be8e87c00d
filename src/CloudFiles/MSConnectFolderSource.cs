using OfficeSuite.MSConnect.Contracts;
using OfficeSuite.MSConnect.Data;
using QuareFen.MSConnect;
using QuareFen.MSConnect.Login;
using QuareFen.Presentation.FileNames;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// What the MSConnect folder sources share: the user's account, the page size, the hidden-file filter,
/// and the check that the signed-in account did not change while paging.
/// </summary>
public abstract class MSConnectFolderSource : ICloudFolderSource
{
    /// <summary>
    /// Each service call asks for at most 100 entries; the filters below can return fewer, or an
    /// empty list, for a page.
    /// </summary>
    private const int PageSize = 100;

    private readonly IMSConnectService msConnectService;
    private readonly CloudFileItemFactory itemFactory;
    private readonly CloudFileKinds kinds;

    /// <summary>The MSConnect client behind the source, which the derived classes call.</summary>
    protected IMSConnect Api => msConnectService.Api;

    /// <param name="msConnectService">The signed-in account; its client runs the calls.</param>
    /// <param name="itemFactory">Builds the in-app items from the MSConnect listings.</param>
    /// <param name="kinds">Which wanted file types to keep, and their extensions.</param>
    protected MSConnectFolderSource(IMSConnectService msConnectService, CloudFileItemFactory itemFactory, CloudFileKinds kinds)
    {
        ArgumentNullException.ThrowIfNull(msConnectService);
        ArgumentNullException.ThrowIfNull(itemFactory);
        ArgumentNullException.ThrowIfNull(kinds);

        this.msConnectService = msConnectService;
        this.itemFactory = itemFactory;
        this.kinds = kinds;
    }

    /// <summary>The derived class' own call to the service for one page.</summary>
    protected abstract Task<IPager<FileResult>> GetPageAsync(User user, CloudFolderCrumb folder, int pageSize, string? cursor, CancellationToken cancellationToken);

    /// <summary>Walks <paramref name="folder"/>'s pages, keeping the wanted files.</summary>
    public async IAsyncEnumerable<IReadOnlyList<CloudFileItem>> ListAsync(CloudFolderCrumb folder, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(folder);

        // The account is captured once, before the first page, so every later page can be checked
        // against it.
        string account = msConnectService.User.Account;
        string? cursor = null;

        do
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The user is read again for every page, so a sign-out or account switch mid-walk is
            // caught before a page of another account is requested.
            User user = msConnectService.User;
            if (user.Account != account)
                throw new CloudAccountChangedException();

            IPager<FileResult> page = await GetPageAsync(user, folder, PageSize, cursor, cancellationToken);
            // An empty or null cursor ends the loop after this page is yielded, so a one-page
            // folder makes exactly one call.
            cursor = page.Cursor;

            // Checked again after the await so a page that arrives after cancellation is not
            // handed to the caller.
            cancellationToken.ThrowIfCancellationRequested();
            // Hidden names and unwanted file types are dropped after paging, so a yielded list may
            // be empty while more pages still follow.
            yield return page.Items
                .Select(itemFactory.Create)
                .Where(item => !IsHidden(item) && kinds.Offers(item.Name, item.IsFolder))
                .ToList();
        }
        while (!string.IsNullOrEmpty(cursor));
    }

    /// <summary>
    /// Folders and files are tested by different hidden-name rules, chosen by IsFolder.
    /// </summary>
    private static bool IsHidden(CloudFileItem item)
    {
        return item.IsFolder
            ? DriveFileInfo.IsHiddenDirectory(item.Name)
            : DriveFileInfo.IsHiddenFile(item.Name);
    }
}
