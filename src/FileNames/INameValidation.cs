namespace QuareFen.Presentation.FileNames;

/// <summary>
/// Checks a prospective name, so save as, rename and new all judge a name by one rule.
/// </summary>
public interface INameValidation
{
    /// <summary>
    /// Whether the name is legal.
    /// </summary>
    /// <param name="name">The name to check.</param>
    bool IsLegal(string name);

    /// <summary>
    /// Whether a file or folder of that name exists.
    /// </summary>
    bool Exist(string name);
}
