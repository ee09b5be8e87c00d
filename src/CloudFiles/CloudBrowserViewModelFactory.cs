using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Home;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Builds the four browser view models: the two shared with me lists, the cloud My Files and
/// the local On PC folder.
/// </summary>
/// <remarks>
/// Every call builds a new source and a new model. The item factory is built once and shared
/// by every browser.
/// </remarks>
public sealed class CloudBrowserViewModelFactory
{
    private readonly QuareFen.MSConnect.IMSConnectService msConnectService;
    private readonly ITelreZoWebsite website;
    private readonly IFolderOpener folderOpener;
    private readonly System.TimeProvider timeProvider;
    private readonly IOpenCloudDocuments openDocuments;
    private readonly MiraLor.IRecoveryFilesManager recoveryFiles;
    private readonly MiraLor.Cloud.ITelreZoIntegration telreZo;
    private readonly CloudFileItemFactory itemFactory;
    private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;

    /// <summary>
    /// Every dependency is checked here, so each browser built later can rely on having non-null
    /// services without checking them again.
    /// </summary>
    public CloudBrowserViewModelFactory(QuareFen.MSConnect.IMSConnectService msConnectService, ITelreZoWebsite website, IFolderOpener folderOpener, System.TimeProvider timeProvider, IOpenCloudDocuments openDocuments, MiraLor.IRecoveryFilesManager recoveryFiles, MiraLor.Cloud.ITelreZoIntegration telreZo, QuareFen.Core.Contracts.Interfaces.ILogger logger)
    {
        System.ArgumentNullException.ThrowIfNull(msConnectService);
        System.ArgumentNullException.ThrowIfNull(website);
        System.ArgumentNullException.ThrowIfNull(folderOpener);
        System.ArgumentNullException.ThrowIfNull(timeProvider);
        System.ArgumentNullException.ThrowIfNull(openDocuments);
        System.ArgumentNullException.ThrowIfNull(recoveryFiles);
        System.ArgumentNullException.ThrowIfNull(telreZo);
        System.ArgumentNullException.ThrowIfNull(logger);
        this.msConnectService = msConnectService;
        this.website = website;
        this.folderOpener = folderOpener;
        this.timeProvider = timeProvider;
        this.openDocuments = openDocuments;
        this.recoveryFiles = recoveryFiles;
        this.telreZo = telreZo;
        // One item factory for all browsers keeps every listing on the same clock, so rows from
        // different screens show dates in the same local time zone.
        this.itemFactory = new CloudFileItemFactory(timeProvider);
        this.logger = logger;
    }

    /// <summary>
    /// Builds the shared with me browser.
    /// </summary>
    public OpenSharedWithMeViewModel CreateSharedWithMe(CloudFileKinds kinds, ILocalFileOpener fileOpener)
    {
        // Each call builds a new source over the given kinds, so two screens built with different
        // kinds never share a filter or a listing.
        System.ArgumentNullException.ThrowIfNull(kinds);
        System.ArgumentNullException.ThrowIfNull(fileOpener);
        // The source and the model both take the same connect service, so the listing and the
        // actions on its rows talk to one signed in session.
        return new OpenSharedWithMeViewModel(new MSConnectSharedWithMeSource(this.msConnectService, this.itemFactory, kinds), this.msConnectService, fileOpener, this.website, this.logger);
    }

    /// <summary>
    /// Builds the shared files model: the files other accounts shared with the signed in user.
    /// </summary>
    public Top10SharedWithMeFilesViewModel CreateSharedFiles(CloudFileKinds kinds, ILocalFileOpener fileOpener)
    {
        System.ArgumentNullException.ThrowIfNull(kinds);
        System.ArgumentNullException.ThrowIfNull(fileOpener);
        // The same shape as the shared with me browser, over a different source; only the source
        // decides which shared files are listed.
        return new Top10SharedWithMeFilesViewModel(new MSConnectSharedFilesSource(this.msConnectService, this.itemFactory, kinds), this.msConnectService, fileOpener, this.website, this.logger);
    }

    /// <summary>
    /// Builds the cloud browser for the user's My Files.
    /// </summary>
    public OpenCloudMyFilesViewModel CreateMyFiles(CloudFileKinds kinds, ILocalFileOpener fileOpener, CloudFileDialogs dialogs)
    {
        System.ArgumentNullException.ThrowIfNull(kinds);
        System.ArgumentNullException.ThrowIfNull(fileOpener);
        System.ArgumentNullException.ThrowIfNull(dialogs);
        // My Files also takes the dialogs, the open documents and the recovery files, which the
        // two shared lists never receive.
        return new OpenCloudMyFilesViewModel(new MSConnectMyFilesSource(this.msConnectService, this.itemFactory, kinds), this.msConnectService, fileOpener, this.website, this.logger, dialogs, this.openDocuments, this.recoveryFiles);
    }

    /// <summary>
    /// Builds the local folder browser for the device's On PC folder.
    /// </summary>
    /// <remarks>The browser starts in <paramref name="syncRoot"/>.</remarks>
    public OpenLocalMyFilesViewModel CreateLocal(string syncRoot, CloudFileKinds kinds, ILocalFileOpener fileOpener, CloudFileDialogs dialogs)
    {
        // An empty root is refused here as well as in the root crumb, so the failure surfaces when
        // the browser is built rather than when it first lists.
        System.ArgumentException.ThrowIfNullOrEmpty(syncRoot);
        System.ArgumentNullException.ThrowIfNull(kinds);
        System.ArgumentNullException.ThrowIfNull(fileOpener);
        System.ArgumentNullException.ThrowIfNull(dialogs);
        // The local browser gets the clock itself rather than the item factory, since its rows are
        // built from the device's folders, not from server listings.
        return new OpenLocalMyFilesViewModel(syncRoot, kinds, fileOpener, this.website, this.folderOpener, this.timeProvider, this.logger, dialogs, this.msConnectService, this.openDocuments, this.telreZo);
    }
}
