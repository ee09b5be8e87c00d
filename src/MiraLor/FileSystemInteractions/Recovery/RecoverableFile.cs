using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions.Recovery;

/// <summary>
/// A recovery record: the document an editor process keeps a saved copy of, when it last did.
/// </summary>
public sealed record RecoverableFile(FileKey FileKey, DateTime? LastAccess, int ProcessId);
