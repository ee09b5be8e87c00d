namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>A new document never saved, by the name of the copy kept for it.</summary>
public sealed record NewFileKey(string FileName) : FileKey;
