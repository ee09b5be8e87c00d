namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// A standard button label.
/// </summary>
/// <remarks>
/// The labels the dialogs share, instead of each wording its own.
/// </remarks>
public enum StandardLabel
{
    Ok,
    Cancel,
    Yes,
    No,
    Close
}
