namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Lists the folders of a TelreZo.
/// </summary>
public interface ICloudFolderSource
{
    /// <summary>
    /// The pages of the folder's children, delivered in the order the server returns them.
    /// </summary>
    IAsyncEnumerable<IReadOnlyList<CloudFileItem>> ListAsync(CloudFolderCrumb folder, CancellationToken cancellationToken);
}
