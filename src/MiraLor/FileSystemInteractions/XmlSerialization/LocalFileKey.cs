namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>A document saved on disk, by its path.</summary>
public sealed record LocalFileKey(string FilePath) : FileKey;
