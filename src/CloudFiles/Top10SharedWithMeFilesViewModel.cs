namespace QuareFen.Presentation.CloudFiles;

using MiraLor.Controls.FileMenuWindow.Home;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.MSConnect;

/// <summary>
/// The files shared with the account, newest first, as the "Shared with me" pane lists
/// them.
/// </summary>
public sealed partial class Top10SharedWithMeFilesViewModel : CloudBrowserViewModel
{
    /// <summary>Initializes a new instance of the <see cref="Top10SharedWithMeFilesViewModel"/> class.</summary>
    /// <param name="source">The cloud folder the files come from.</param>
    /// <param name="userProvider">The signed-in account — needed to open a remote file.</param>
    /// <param name="fileOpener">Opens the files the list shows.</param>
    /// <param name="website">The cloud's website.</param>
    /// <param name="logger">Where problems are logged.</param>
    public Top10SharedWithMeFilesViewModel(ICloudFolderSource source, IUserProvider userProvider, ILocalFileOpener fileOpener, ITelreZoWebsite website, ILogger logger)
        : base(source, userProvider, fileOpener, website, logger) => this.Sort = CloudFilesSort.DateDescending;

    /// <summary>
    /// The row menu's <b>Open in browser</b> — never offered for this list.
    /// </summary>
    public override bool CanOpenInBrowser => false;
}
