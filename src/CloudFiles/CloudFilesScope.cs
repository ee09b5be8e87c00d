namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The two listings one TelreZo presents.
/// </summary>
public enum CloudFilesScope
{
    /// <summary>
    /// The account's own folders.
    /// </summary>
    MyFiles,

    /// <summary>
    /// The files shared with the account.
    /// </summary>
    SharedWithMe
}
