namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Binds one view model type to the surface the dialog dispatcher shows it with, so a new dialog type registers
/// instead of growing a match.
/// </summary>
public interface IDialogRegistration
{
    /// <summary>
    /// The view model type a registration shows.
    /// </summary>
    Type ViewModelType { get; }

    /// <summary>
    /// The input type the registration takes.
    /// </summary>
    Type InputType { get; }

    /// <summary>
    /// Builds the surface for the given input.
    /// </summary>
    /// <param name="input">The input the dialog is opened with, of <see cref="InputType"/>.</param>
    DialogSurface Create(object input);
}

/// <summary>
/// The key that names a dialog view model taking no input, for a dialog to be asked for by.
/// </summary>
public interface IDialogRegistration<TViewModel> where TViewModel : class, IDialogViewModel;

/// <summary>
/// The key that names a dialog view model opened with a <typeparamref name="TInput"/>.
/// </summary>
public interface IDialogRegistration<TViewModel, TInput> where TViewModel : class, IDialogViewModel;
