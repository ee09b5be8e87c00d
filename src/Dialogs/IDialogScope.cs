namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// What the dispatcher gives one dialog for its whole run; disposing it releases what the run took.
/// </summary>
public interface IDialogScope : IDisposable
{
    /// <summary>
    /// The host of this showing of the dialog.
    /// </summary>
    DialogHost Host { get; }
}
