namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Shows a dialog surface over its host.
/// </summary>
public interface IDialogPresenter
{
    /// <summary>
    /// Shows the surface over the host.
    /// </summary>
    Task PresentAsync(DialogSurface surface, DialogHost host);
}
