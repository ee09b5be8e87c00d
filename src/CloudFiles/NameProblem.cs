namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Why a prospective name cannot title a file.
/// </summary>
public enum NameProblem
{
    /// <summary>
    /// The checks a prospective name fails, starting with an empty name.
    /// </summary>
    Empty,
    NotValid,
    AlreadyExists
}
