namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// The view model of a dialog.
/// </summary>
public interface IDialogViewModel;

/// <summary>
/// The view model of a dialog that gives back a <typeparamref name="TResult"/>.
/// </summary>
public interface IDialogViewModel<out TResult> : IDialogViewModel
{
    /// <summary>The answer when the dialog is closed without one.</summary>
    TResult ResultWhenDismissed { get; }
}
