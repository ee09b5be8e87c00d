using MiraLor.FileSystemInteractions.Recovery;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor;

/// <summary>
/// The recovery records that editor processes keep for the documents they have open.
/// </summary>
public interface IRecoveryFilesManager
{
    /// <summary>Every record kept.</summary>
    IReadOnlyList<RecoverableFile> GetRecoverableFiles();

    /// <summary>Deletes the record of the document.</summary>
    void Remove(FileKey fileKey);

    /// <summary>True when a record of the document is kept.</summary>
    bool Contains(FileKey fileKey);

    /// <summary>False while a running editor holds a record of the document, so it cannot be saved over.</summary>
    bool CanSaveAs(FileKey fileKey);

    /// <summary>The process the document's record was kept by; -1 when there is none.</summary>
    int GetProcessId(FileKey fileKey);
}
