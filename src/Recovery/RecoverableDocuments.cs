/*
 * Reads the copies kept by the recovery files manager, turns each into a RecoverableDocument with
 * a display name and a command line that reopens it, and removes copies the user declines. List
 * sorts copies newest first and drops kinds that cannot be offered. ListNotOpenIn also drops
 * copies already open in a tab, matched by worker process or by document key. Cloud files and
 * shared links take their names from the cloud files store and are left out when it has none. Read
 * and discard failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.DockHost.Presentation;
using QuareFen.Windows;
using QuareFen.Windows.CommandLine;
using QuareFen.Windows.FileSystemInteractions;
using MiraLor;
using MiraLor.FileSystemInteractions.Recovery;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace QuareFen.Presentation.Recovery
{
    public class RecoverableDocuments
    {
        private readonly IRecoveryFilesManager recoveryFiles;
        private readonly CloudFilesStore cloudStore;
        private readonly ILogger logger;

        public RecoverableDocuments(IRecoveryFilesManager recoveryFiles, CloudFilesStore cloudStore, ILogger logger)
        {
            this.recoveryFiles = recoveryFiles ?? throw new ArgumentNullException(nameof(recoveryFiles));
            this.cloudStore = cloudStore ?? throw new ArgumentNullException(nameof(cloudStore));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Lists the documents recorded for recovery that are no longer open in any window.
        /// </summary>
        public virtual IReadOnlyList<RecoverableDocument> ListNotOpenIn(IEnumerable<IDockedGuestInfo> openGuests, Func<string, FileKey> documentOf)
        {
            ArgumentNullException.ThrowIfNull(openGuests);
            ArgumentNullException.ThrowIfNull(documentOf);

            // A copy counts as open if its process hosts a tab or its key matches a tab's
            // document, so both are gathered in one pass over the tabs first.
            HashSet<int> tabWorkers = new HashSet<int>();
            List<FileKey> tabDocuments = new List<FileKey>();

            foreach (IDockedGuestInfo guest in openGuests)
            {
                // Ids of zero or below are skipped, so they never match a copy's process id.
                if (guest.GuestProcessId > 0)
                {
                    tabWorkers.Add(guest.GuestProcessId);
                }

                if (!string.IsNullOrEmpty(guest.CommandLine))
                {
                    // documentOf may return null for a command line that names no document; such a
                    // tab then matches only by its process.
                    FileKey document = documentOf(guest.CommandLine);
                    if (document is not null)
                    {
                        tabDocuments.Add(document);
                    }
                }
            }

            // Matching uses FileKey.Equals against every open tab's key. For example, a copy
            // recorded by process 4120 is dropped whenever any tab's worker is 4120, even if that
            // tab shows a different document.
            return List().Where(document => !tabWorkers.Contains(document.ProcessId) && !tabDocuments.Any(open => open.Equals(document.FileKey))).ToList();
        }

        public virtual IReadOnlyList<RecoverableDocument> List()
        {
            List<RecoverableFile> files = new List<RecoverableFile>();

            try
            {
                // Copied into a local list so it can be sorted in place.
                files.AddRange(recoveryFiles.GetRecoverableFiles());
            }
            catch (Exception exception)
            {
                // Any failure reading the copies is logged at debug level and treated as having no
                // copies, so callers simply offer nothing.
                logger.LogDebug($"The recoverable documents could not be read: {exception}");
                return Array.Empty<RecoverableDocument>();
            }

            // The arguments are swapped to sort by LastAccess descending. Nullable.Compare orders
            // null below any value, so copies with no access time end up last.
            files.Sort((left, right) => Nullable.Compare(right.LastAccess, left.LastAccess));

            List<RecoverableDocument> documents = new List<RecoverableDocument>();

            foreach (RecoverableFile file in files)
            {
                // Copies that cannot be described are skipped instead of failing the whole list.
                if (TryDescribe(file, out RecoverableDocument document))
                {
                    documents.Add(document);
                }
            }

            return documents;
        }

        /// <summary>
        /// Permanently removes the saved copies, so that they are not offered again.
        /// Called only once the user has declined a document, as opposed to merely deferring the decision.
        /// </summary>
        public virtual void Discard(IReadOnlyCollection<RecoverableDocument> documents)
        {
            ArgumentNullException.ThrowIfNull(documents);

            foreach (RecoverableDocument document in documents)
            {
                try
                {
                    // Each removal is tried on its own, so one failure is logged and the remaining
                    // documents are still removed.
                    recoveryFiles.Remove(document.FileKey);
                }
                catch (Exception exception)
                {
                    logger.LogError($"A declined document could not be discarded: {exception}");
                }
            }
        }

        private bool TryDescribe(RecoverableFile file, [NotNullWhen(true)] out RecoverableDocument document)
        {
            // Set before the switch so every false path leaves it null, as NotNullWhen promises.
            document = null;

            switch (file.FileKey)
            {
                // A local copy needs a path; its display name is the file-name part, and it
                // reopens with the local-file arguments.
                case LocalFileKey localFile when !string.IsNullOrEmpty(localFile.FilePath):
                    document = new RecoverableDocument(
                        localFile,
                        Path.GetFileName(localFile.FilePath),
                        file.LastAccess,
                        ArgumentsBuilder.GetOpenLocalFileArguments(localFile.FilePath),
                        file.ProcessId);
                    return true;

                // An unsaved new document is named from its recovery file name and reopened with
                // the recover-new-file arguments.
                case NewFileKey newFile when !string.IsNullOrEmpty(newFile.FileName):
                    document = new RecoverableDocument(
                        newFile,
                        Path.GetFileName(newFile.FileName),
                        file.LastAccess,
                        ArgumentsBuilder.GetRecoverNewFileArguments(newFile.FileName),
                        file.ProcessId);
                    return true;

                // A cloud file with a version is not offered.
                case CloudFileKey cloudFile when string.IsNullOrEmpty(cloudFile.Version):
                    // Only cloud keys without a version get here; versioned ones fall through to
                    // the final log and false.
                    return TryDescribeCloud(file, cloudFile, out document);

                case SharedLinkKey sharedLink:
                    return TryDescribeSharedLink(file, sharedLink, out document);
            }

            // Reached by every other key type, and by local or new keys whose path or name is
            // empty, since the guards above reject those.
            logger.LogDebug($"Recoverable document of type {file.FileKey.GetType().Name} cannot be offered.");
            return false;
        }

        /// <summary>
        /// Describes a recovered cloud file by the name recorded for it in the cloud files store.
        /// </summary>
        private bool TryDescribeCloud(RecoverableFile file, CloudFileKey cloudFileKey, [NotNullWhen(true)] out RecoverableDocument document)
        {
            document = null;

            // The store supplies both the name and a previous version, and both go into the open
            // arguments.
            if (!cloudStore.TryGetCloudFile(cloudFileKey, out string name, out string previousVersion))
            {
                logger.LogDebug("A recoverable cloud document has no name recorded for it and is not offered.");
                return false;
            }

            document = new RecoverableDocument(
                cloudFileKey,
                name,
                file.LastAccess,
                ArgumentsBuilder.GetOpenCloudFileArguments(cloudFileKey.FileId.FileKey, cloudFileKey.Account, name, previousVersion, cloudFileKey.FileId.Account),
                file.ProcessId);
            return true;
        }

        /// <summary>
        /// Describes a recovered shared link by the name recorded for it in the cloud files store.
        /// </summary>
        private bool TryDescribeSharedLink(RecoverableFile file, SharedLinkKey sharedLinkKey, [NotNullWhen(true)] out RecoverableDocument document)
        {
            document = null;

            // A shared link needs only the name, so the version output is discarded.
            if (!cloudStore.TryGetCloudFile(sharedLinkKey, out string name, out _))
            {
                logger.LogDebug("A recoverable shared link has no name recorded for it and is not offered.");
                return false;
            }

            document = new RecoverableDocument(
                sharedLinkKey,
                name,
                file.LastAccess,
                ArgumentsBuilder.GetOpenSharedLinkArguments(sharedLinkKey.FileId.Account, sharedLinkKey.FileId.FileKey, name),
                file.ProcessId);
            return true;
        }
    }
}
