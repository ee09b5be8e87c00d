namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// What went wrong fetching a folder.
/// </summary>
public enum CloudFailureKind
{
    /// <summary>
    /// The server could not deliver the folder.
    /// </summary>
    Server,

    /// <summary>
    /// No connection.
    /// </summary>
    NoConnection,
    /// <summary>
    /// Any failure that is neither a server nor a connection problem.
    /// </summary>
    Unexpected
}
