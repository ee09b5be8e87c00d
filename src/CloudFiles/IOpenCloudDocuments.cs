using MiraLor.Cloud;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The cloud documents the running process already shows.
/// </summary>
public interface IOpenCloudDocuments
{
    /// <summary>
    /// True when this process already shows a document for <paramref name="file"/>.
    /// </summary>
    bool IsOpen(FileId file);

    /// <summary>
    /// True when this process already shows a document of <paramref name="path"/>.
    /// </summary>
    bool IsOpen(string path);
}
