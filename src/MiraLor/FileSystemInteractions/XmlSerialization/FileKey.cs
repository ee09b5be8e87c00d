namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>
/// Names the document a recovery record or a command line is about; two keys naming the same
/// document are equal.
/// </summary>
public abstract record FileKey;
