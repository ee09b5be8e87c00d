using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions.XmlSerialization;
using QuareFen.DockHost.Presentation;
using QuareFen.Docking.Shared;
using QuareFen.MSConnect;
using QuareFen.RecentFiles;
using QuareFen.Windows.CommandLine;
using QuareFen.Windows.FileSystemInteractions;

namespace MiraLor.Controls.FileMenuWindow.Home;

/// <summary>
/// Opens documents through the windows list, with the command lines <see cref="ArgumentsBuilder"/>
/// builds, and records a drive file's name in the cloud files store, so that recovery can name it.
/// A local file or shared link that opened is recorded among the session user's recent files.
/// </summary>
public sealed class LocalFileOpener : ILocalFileOpener
{
    private readonly IDockDestination windows;
    private readonly CloudFilesStore cloudFiles;
    private readonly RecentFilesStore recentFiles;
    private readonly IUserProvider userProvider;
    private readonly TimeProvider timeProvider;

    /// <summary>Opens documents in <paramref name="windows"/>, recording them in <paramref name="recentFiles"/> for the user of <paramref name="userProvider"/>.</summary>
    public LocalFileOpener(IDockDestination windows, CloudFilesStore cloudFiles, RecentFilesStore recentFiles, IUserProvider userProvider, TimeProvider timeProvider)
    {
        ArgumentNullException.ThrowIfNull(windows);
        ArgumentNullException.ThrowIfNull(cloudFiles);
        ArgumentNullException.ThrowIfNull(recentFiles);
        ArgumentNullException.ThrowIfNull(userProvider);
        ArgumentNullException.ThrowIfNull(timeProvider);
        this.windows = windows;
        this.cloudFiles = cloudFiles;
        this.recentFiles = recentFiles;
        this.userProvider = userProvider;
        this.timeProvider = timeProvider;
    }

    /// <inheritdoc />
    public async Task<bool> OpenOrRecoverLocalFile(string path)
    {
        ArgumentException.ThrowIfNullOrEmpty(path);
        var opened = await Open(ArgumentsBuilder.GetOpenLocalFileArguments(path), Path.GetFileName(path));
        if (opened)
            recentFiles.RecordLocalFile(userProvider.User.Account, path, timeProvider.GetUtcNow().UtcDateTime);
        return opened;
    }

    /// <inheritdoc />
    public Task<bool> OpenOrRecoverCloudFile(DriveFile file)
    {
        ArgumentNullException.ThrowIfNull(file);
        cloudFiles.Add(new CloudFileKey(file.Account, file.FileId.Account, file.FileId.Key), file.Name, file.PreviousVersion);
        return Open(
            ArgumentsBuilder.GetOpenCloudFileArguments(file.FileId.Key, file.Account, file.Name, file.PreviousVersion, file.FileId.Account),
            file.Name);
    }

    /// <inheritdoc />
    /// <remarks>The owner's name and the access are kept for the recent files panel; the link opens by its key.</remarks>
    public async Task<bool> OpenOrRecoverSharedLink(string account, string fileKey, string name, string ownerName, string access)
    {
        cloudFiles.Add(new SharedLinkKey(new CloudFileId(account, fileKey)), name, null);
        var opened = await Open(ArgumentsBuilder.GetOpenSharedLinkArguments(account, fileKey, name), name);
        if (opened)
            recentFiles.RecordSharedLink(userProvider.User.Account, account, fileKey, name, ownerName, access, timeProvider.GetUtcNow().UtcDateTime);
        return opened;
    }

    private Task<bool> Open(string commandLine, string title) =>
        windows.OpenWithCommandLineAsync(commandLine, title, TabLoadPhase.Open, TabPlacement.NewOrFocusedWindow);
}
