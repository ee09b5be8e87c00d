namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// How the TelreZo file lists order their items.
/// </summary>
public enum CloudFilesSort
{
    /// <summary>
    /// The orders the file lists offer, by name or by date, in either direction.
    /// </summary>
    NameAscending,
    NameDescending,
    DateAscending,
    DateDescending
}
