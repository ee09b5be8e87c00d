namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// How the TelreZo file lists order their items.
/// </summary>
/// <remarks>
/// The orders the file lists offer, by name or by date, in either direction.
/// </remarks>
public enum CloudFilesSort
{
    NameAscending,
    NameDescending,
    DateAscending,
    DateDescending
}
