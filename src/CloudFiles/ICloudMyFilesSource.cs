namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The account's own folders, which also accept deleting and renaming.
/// </summary>
public interface ICloudMyFilesSource : ICloudFolderSource
{
    /// <summary>
    /// Deletes <paramref name="item"/>.
    /// </summary>
    Task DeleteAsync(CloudFileItem item, CancellationToken cancellationToken);

    /// <summary>
    /// Gives <paramref name="item"/> the <paramref name="newName"/> within its folder.
    /// </summary>
    Task RenameAsync(CloudFileItem item, string newName, CancellationToken cancellationToken);
}
