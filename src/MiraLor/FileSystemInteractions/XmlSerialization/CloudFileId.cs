namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>A drive file: the account that owns it and its key there.</summary>
public sealed record CloudFileId(string Account, string FileKey);
