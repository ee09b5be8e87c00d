namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// A row shown by any screen that browses a folder of files, whatever place the files live in.
/// </summary>
/// <remarks>
/// <para>
/// Base of the rows the browser holds and paints: <see cref="CloudFileItem"/>, built from the
/// MSConnect listings of the user's cloud, and <see cref="LocalFileItem"/>, built from the
/// folders on the device.
/// </para>
/// </remarks>
public abstract class FileItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FileItem"/> class.
    /// </summary>
    protected FileItem(string name, bool isFolder, System.DateTimeOffset modified)
    {
        // Only the name is checked here; each subclass checks its own identity.
        System.ArgumentNullException.ThrowIfNull(name, nameof(name));
        this.Name = name;
        this.IsFolder = isFolder;
        this.Modified = modified;
    }

    /// <summary>
    /// Gets the file name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets a value indicating whether this is a folder.
    /// </summary>
    public bool IsFolder { get; }

    /// <summary>
    /// Gets the date and time the data last changed, in the time zone of the device.
    /// </summary>
    public System.DateTimeOffset Modified { get; }

    /// <summary>
    /// Gets the model that opens, renames and deletes this file, once it is loaded into a page.
    /// </summary>
    /// <remarks>Null until it is set.</remarks>
    public IFileItemActions? Owner { get; internal set; }
}
