namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// The emphasis drawn next to the message.
/// </summary>
public enum MessageBoxSeverity
{
    /// <summary>
    /// None draws no emphasis next to the message.
    /// </summary>
    None,
    Information,
    Warning,
    Error,
    Question
}
