namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// A standard button label.
/// </summary>
public enum StandardLabel
{
    /// <summary>
    /// The labels the dialogs share, instead of each wording its own.
    /// </summary>
    Ok,
    Cancel,
    Yes,
    No,
    Close
}
