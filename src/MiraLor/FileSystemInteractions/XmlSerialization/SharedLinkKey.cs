namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>A drive file another account shares by link.</summary>
public sealed record SharedLinkKey(CloudFileId FileId) : FileKey;
