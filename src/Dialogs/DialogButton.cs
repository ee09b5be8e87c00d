namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// A dialog's buttons.
/// </summary>
public enum DialogButton
{
    /// <summary>
    /// None means no button was pressed, as when the dialog closes otherwise.
    /// </summary>
    None,
    Primary,
    Secondary,
    Close
}
