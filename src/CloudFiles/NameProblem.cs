namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Why a prospective name cannot title a file.
/// </summary>
/// <remarks>
/// The checks a prospective name fails, starting with an empty name.
/// </remarks>
public enum NameProblem
{
    Empty,
    NotValid,
    AlreadyExists
}
