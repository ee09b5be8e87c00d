namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// A row shown by the On PC browser: a file or folder on the device, with its absolute path.
/// </summary>
public sealed class LocalFileItem : FileItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LocalFileItem"/> class.
    /// </summary>
    /// <param name="path">The absolute local path of the file; required.</param>
    /// <param name="name">The file name or folder name.</param>
    /// <param name="isFolder">true when the item is a folder.</param>
    /// <param name="modified">The date and time the data last changed, in the time zone of the device.</param>
    public LocalFileItem(string path, string name, bool isFolder, System.DateTimeOffset modified)
        : base(name, isFolder, modified)
    {
        // Both null and empty paths are refused, because opening or listing the item needs a path.
        System.ArgumentException.ThrowIfNullOrEmpty(path, nameof(path));
        this.Path = path;
    }

    /// <summary>
    /// Gets the absolute local path of the file.
    /// </summary>
    public string Path { get; }
}
