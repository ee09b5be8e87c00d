using System;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor;
using MiraLor.FileSystemInteractions.XmlSerialization;
using FileId = MiraLor.Cloud.FileId;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Whether a TelreZo or local file is open in an editor now, asked of the recovery files record.
/// </summary>
public sealed class RecordedOpenDocuments : IOpenCloudDocuments
{
    private readonly IRecoveryFilesManager recoveryFiles;
    private readonly ILogger logger;

    public RecordedOpenDocuments(IRecoveryFilesManager recoveryFiles, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(recoveryFiles);
        ArgumentNullException.ThrowIfNull(logger);
        this.recoveryFiles = recoveryFiles;
        this.logger = logger;
    }

    public bool IsOpen(FileId file)
    {
        ArgumentNullException.ThrowIfNull(file);
        // The account is passed for both of the first two key fields.
        return IsOpen(new CloudFileKey(file.Account, file.Account, file.Key));
    }

    public bool IsOpen(string path)
    {
        // An empty path is rejected here, before any key is built from it.
        ArgumentException.ThrowIfNullOrEmpty(path);
        return IsOpen(new LocalFileKey(path));
    }

    private bool IsOpen(FileKey key)
    {
        try
        {
            // The record refuses Save As for a file already open in an editor, so a refusal is
            // read as "open".
            return !recoveryFiles.CanSaveAs(key);
        }
        catch (Exception exception)
        {
            // A failed read counts as not open, so the action goes on; the warning leaves a trace.
            logger.LogWarn("The open files store could not be read, so no TelreZo file counts as open.", exception);
            // This leans toward letting the action go ahead: if the record cannot be read, rename
            // and delete are not blocked.
            return false;
        }
    }
}
