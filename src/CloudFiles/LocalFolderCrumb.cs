namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// One entry of the local path crumb over the rows of the On PC browser.
/// </summary>
public sealed class LocalFolderCrumb : FolderCrumb
{
    private LocalFolderCrumb(string path, string name, bool isRoot)
        : base(name, isRoot)
    {
        this.Path = path;
    }

    /// <summary>
    /// Gets the absolute local path the crumb lists: the synchronize root for the root
    /// crumb, the folder's own path otherwise.
    /// </summary>
    public string Path { get; }

    /// <summary>
    /// Gets the root crumb.
    /// </summary>
    /// <remarks>Lists the synchronize folder the screen starts in.</remarks>
    public static LocalFolderCrumb Root(string syncRoot)
    {
        // The root keeps the sync folder path but shows an empty title.
        System.ArgumentException.ThrowIfNullOrEmpty(syncRoot, nameof(syncRoot));
        return new LocalFolderCrumb(syncRoot, string.Empty, true);
    }

    /// <summary>
    /// Gets the crumb that opens the given folder.
    /// </summary>
    public static LocalFolderCrumb For(LocalFileItem folder)
    {
        System.ArgumentNullException.ThrowIfNull(folder, nameof(folder));
        // A file is refused here; the path of the folder row becomes the listed path.
        if (!folder.IsFolder)
        {
            throw new System.ArgumentException("Only a folder can be opened as a crumb.", nameof(folder));
        }

        // The crumb takes the row's path, so listing it needs no lookup.
        return new LocalFolderCrumb(folder.Path, folder.Name, false);
    }
}
