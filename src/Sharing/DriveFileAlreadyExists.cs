namespace QuareFen.Presentation.Sharing;

/// <summary>
/// The destination of a share already holds a file with the document's name.
/// </summary>
public sealed record DriveFileAlreadyExists;
