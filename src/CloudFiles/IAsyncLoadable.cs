namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Something that loads its data asynchronously before it is shown.
/// </summary>
public interface IAsyncLoadable
{
    /// <summary>Loads the data.</summary>
    Task LoadAsync(CancellationToken cancellationToken);
}
