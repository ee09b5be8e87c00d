namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// One entry of the path crumb over the rows of the cloud or On PC browser.
/// </summary>
/// <remarks>
/// Base of the crumbs of both places: <see cref="CloudFolderCrumb"/> for the crumb over the
/// cloud rows and <see cref="LocalFolderCrumb"/> for the crumb over the On PC rows. A crumb
/// is stateless: it holds no listing and listens to nothing.
/// </remarks>
public abstract class FolderCrumb
{
    protected FolderCrumb(string name, bool isRoot)
    {
        // The name is not checked, since the root crumbs pass an empty name.
        this.Name = name;
        this.IsRoot = isRoot;
    }

    /// <summary>
    /// Gets the title the crumb shows: the folder name, empty for the root.
    /// </summary>
    public string Name { get; }
    /// <summary>
    /// True only for the crumb that goes back to where the browser starts.
    /// </summary>
    public bool IsRoot { get; }
}
