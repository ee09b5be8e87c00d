using System;
using System.Collections.Generic;

using MiraLor;
using MiraLor.FileSystemInteractions.XmlSerialization;

using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.CommandLine;

namespace QuareFen.Presentation.TabbedWindows;

/// <summary>
/// Finds the process that the recovery store has recorded against the document named by a
/// launch's arguments.
/// </summary>
public sealed class OpenDocumentLocator
{
    /// <summary>
    /// -1 is returned when no process is found.
    /// </summary>
    public const int NoProcess = -1;

    private readonly ICommandLineFileKeyExtractor fileKeyExtractor;
    private readonly IRecoveryFilesManager recoveryFiles;
    private readonly ILogger logger;

    public OpenDocumentLocator(
        ICommandLineFileKeyExtractor fileKeyExtractor,
        IRecoveryFilesManager recoveryFiles,
        ILogger logger)
    {
        this.fileKeyExtractor = fileKeyExtractor ?? throw new ArgumentNullException(nameof(fileKeyExtractor));
        this.recoveryFiles = recoveryFiles ?? throw new ArgumentNullException(nameof(recoveryFiles));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Returns the process that the recovery store recorded against the document these arguments
    /// name. Returns <see cref="NoProcess"/> when the arguments name no document, or when the store
    /// could not be read.
    /// </summary>
    public int FindProcessId(IReadOnlyList<string> launchArguments)
    {
        // Empty arguments cannot name a document, so the store is not read.
        if (launchArguments is null || launchArguments.Count == 0)
        {
            return NoProcess;
        }

        if (!fileKeyExtractor.TryExtract(launchArguments, out FileKey fileKey))
        {
            return NoProcess;
        }

        try
        {
            // Whatever id the store holds is returned as it is, without being checked.
            int processId = recoveryFiles.GetProcessId(fileKey);

            logger.LogDebug($"The document this launch would open is recorded against process {processId}.");

            return processId;
        }
        catch (Exception exception)
        {
            logger.LogDebug($"The open files store could not be read: {exception}");

            return NoProcess;
        }
    }
}
