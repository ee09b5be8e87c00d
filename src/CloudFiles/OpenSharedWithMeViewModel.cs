using QuareFen.Core.Contracts.Interfaces;
using QuareFen.MSConnect;
using MiraLor.Controls.FileMenuWindow.Home;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The open screen's Shared with me page: the cloud folder walk, ordered by the date items were
/// shared, with no entry for opening in the browser.
/// </summary>
public sealed class OpenSharedWithMeViewModel : CloudBrowserViewModel
{
    public OpenSharedWithMeViewModel(
        ICloudFolderSource source,
        IUserProvider userProvider,
        ILocalFileOpener fileOpener,
        ITelreZoWebsite website,
        ILogger logger)
        : base(source, userProvider, fileOpener, website, logger)
    {
    }

    /// <summary>
    /// Shared items belong to other users' drives, so this page hides the open-in-browser entry.
    /// </summary>
    public override bool CanOpenInBrowser => false;
    /// <summary>
    /// The order is by the date the item was shared rather than when it was modified.
    /// </summary>
    protected override CloudFileOrder Order => CloudFileOrder.BySharedOn;
}
