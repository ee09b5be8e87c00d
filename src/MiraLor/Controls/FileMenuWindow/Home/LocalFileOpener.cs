using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions.XmlSerialization;
using QuareFen.DockHost.Presentation;
using QuareFen.Docking.Shared;
using QuareFen.Windows.CommandLine;
using QuareFen.Windows.FileSystemInteractions;

namespace MiraLor.Controls.FileMenuWindow.Home;

/// <summary>
/// Opens documents through the windows list, with the command lines <see cref="ArgumentsBuilder"/>
/// builds, and records a drive file's name in the cloud files store, so that recovery can name it.
/// </summary>
public sealed class LocalFileOpener : ILocalFileOpener
{
    private readonly IDockDestination windows;
    private readonly CloudFilesStore cloudFiles;

    /// <summary>Opens documents in <paramref name="windows"/>.</summary>
    public LocalFileOpener(IDockDestination windows, CloudFilesStore cloudFiles)
    {
        ArgumentNullException.ThrowIfNull(windows);
        ArgumentNullException.ThrowIfNull(cloudFiles);
        this.windows = windows;
        this.cloudFiles = cloudFiles;
    }

    /// <inheritdoc />
    public Task<bool> OpenOrRecoverLocalFile(string path)
    {
        ArgumentException.ThrowIfNullOrEmpty(path);
        return Open(ArgumentsBuilder.GetOpenLocalFileArguments(path), Path.GetFileName(path));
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
    /// <remarks>The owner's name and the access are the recent files panel's to show; the link opens by its key.</remarks>
    public Task<bool> OpenOrRecoverSharedLink(string account, string fileKey, string name, string ownerName, string access)
    {
        cloudFiles.Add(new SharedLinkKey(new CloudFileId(account, fileKey)), name, null);
        return Open(ArgumentsBuilder.GetOpenSharedLinkArguments(account, fileKey, name), name);
    }

    private Task<bool> Open(string commandLine, string title) =>
        windows.OpenWithCommandLineAsync(commandLine, title, TabLoadPhase.Open, TabPlacement.NewOrFocusedWindow);
}
