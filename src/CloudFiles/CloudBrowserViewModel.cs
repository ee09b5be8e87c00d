/*
 * A browser over TelreZo cloud folders. It fills in the base class's hooks: cloud crumbs go to the
 * folder source for listing, cloud folder items become crumbs, and picked cloud files go to the
 * local file opener together with the signed-in account and the folder path. Before each load or
 * retry, it compares the signed-in account with the one the deeper levels were listed under, and
 * drops back to the root when they differ.
 */
using QuareFen.MSConnect;
using MiraLor.Controls.FileMenuWindow.Home;
using CloudFilePath = QuareFen.Presentation.RecentFiles.CloudFilePath;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>a browser over the signed-in user's TelreZo folders</summary>
public abstract class CloudBrowserViewModel : BrowserViewModelBase
{
    private readonly ICloudFolderSource source;

    /// <summary>which account the levels below the root have been listed under - see <see cref="BrowserViewModelBase.OnLoading"/></summary>
    private string? listedAccount;

    protected CloudBrowserViewModel(
        ICloudFolderSource source,
        IUserProvider userProvider,
        ILocalFileOpener fileOpener,
        ITelreZoWebsite website,
        ILogger logger)
        : base(CloudFolderCrumb.Root, fileOpener, website, logger)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(userProvider);

        this.source = source;
        this.UserProvider = userProvider;
    }

    /// <summary>tells who is signed in</summary>
    protected IUserProvider UserProvider { get; }

    protected override void OnLoading()
    {
        string? account = UserProvider.User?.Account;
        // listedAccount starts null. A sign-in or sign-out therefore counts as a change, so levels
        // listed for one account are never reused for another.
        if (listedAccount != account)
        {
            this.ReturnToRoot();
            listedAccount = account;
        }
    }

    protected override IAsyncEnumerable<IReadOnlyList<FileItem>> ListFolderAsync(
        FolderCrumb folder, CancellationToken cancellationToken)
    {
        // Any other crumb type throws here. The base class reports the exception as an unexpected
        // failure.
        return folder is CloudFolderCrumb cloud ? source.ListAsync(cloud, cancellationToken)
                                                : throw new ArgumentException("A cloud list lists only its own crumbs.", nameof(folder));
    }

    protected override FolderCrumb CrumbFor(FileItem folder)
    {
        return folder is CloudFileItem cloud ? CloudFolderCrumb.For(cloud)
                                             : throw new ArgumentException("A cloud list makes crumbs only for its own folders.", nameof(folder));
    }

    protected override void OpenFile(FileItem file, IEnumerable<FolderCrumb> folders)
    {
        if (file is not CloudFileItem cloudFile)
        {
            return;
        }

        string? account = UserProvider.User?.Account;
        // With nobody signed in, a picked file is ignored without telling the user.
        if (account is null || account.Length == 0)
        {
            return;
        }

        //the levels below the root name the folder the file is in
        string path = CloudFilePath.GetFolderPath(folders.Select(crumb => crumb.Name));
        var driveFile = new MiraLor.FileOpening.DriveFile(account, cloudFile.FileId.Account, cloudFile.FileId.Key, cloudFile.Name, path);

        // OpenFile returns void, so the opening task is not awaited here; it is passed to Forget
        // with the logger instead.
        this.FileOpener.OpenOrRecoverCloudFile(driveFile).Forget(this.Logger);
    }
}
