namespace QuareFen.Presentation.Sharing;

/// <summary>The share dialog's answers.</summary>
public enum ShareFileAnswer
{
    /// <summary>
    /// None means the dialog closed without an answer.
    /// </summary>
    None,
    Email,
    ZipAndEmail,
    SignIn
}
