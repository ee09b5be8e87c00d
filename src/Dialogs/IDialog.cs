namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// A dialog that takes no input and gives no answer.
/// </summary>
public interface IDialog<TViewModel> where TViewModel : class, IDialogViewModel
{
    /// <summary>Shows the dialog until it closes.</summary>
    Task ShowAsync();
}

/// <summary>
/// A dialog opened with a <typeparamref name="TInput"/> that gives no answer.
/// </summary>
public interface IDialog<TViewModel, in TInput> where TViewModel : class, IDialogViewModel
{
    /// <summary>Shows the dialog for <paramref name="input"/> until it closes.</summary>
    Task ShowAsync(TInput input);
}
