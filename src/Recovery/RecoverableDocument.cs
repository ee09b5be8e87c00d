/*
 * Immutable description of one reopenable document: its recovery key, display name, optional last
 * access time, the command line that reopens it, and the process id compared against open tabs'
 * worker processes.
 */
using System;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace QuareFen.Presentation.Recovery
{
    public sealed class RecoverableDocument
    {
        public RecoverableDocument(FileKey fileKey, string name, DateTime? lastAccess, string commandLine, int processId)
        {
            FileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
            Name = name;
            LastAccess = lastAccess;
            CommandLine = commandLine;
            ProcessId = processId;
        }

        public FileKey FileKey { get; }

        public string Name { get; }

        public DateTime? LastAccess { get; }

        public string CommandLine { get; }

        public int ProcessId { get; }
    }
}
