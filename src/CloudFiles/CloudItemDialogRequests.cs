namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Question: delete <see cref="Name"/>? <see cref="IsFolder"/> tells whether it is a folder.
/// </summary>
public sealed record DeleteCloudItem(string Name, bool IsFolder);

/// <summary>
/// Notice: <see cref="Name"/> is open in the editor, so deleting it was refused; asks the
/// user to close it.
/// </summary>
public sealed record CloudItemInUse(string Name);

/// <summary>
/// Notice: deleting <see cref="Name"/> failed.
/// </summary>
public sealed record CloudItemDeleteFailed(string Name);

/// <summary>
/// Notice: <see cref="Name"/> was not renamed because it is open in the editor; asks the
/// user to close it first.
/// </summary>
public sealed record RenameBlockedByOpenDocument(string Name);
