namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// A dialog that takes no input and gives back a <typeparamref name="TResult"/>.
/// </summary>
public interface IAnsweringDialog<TViewModel, TResult> where TViewModel : class, IDialogViewModel<TResult>
{
    /// <summary>Shows the dialog and gives its answer.</summary>
    Task<TResult> ShowAsync();
}

/// <summary>
/// A dialog opened with a <typeparamref name="TInput"/> that gives back a <typeparamref name="TResult"/>.
/// </summary>
public interface IAnsweringDialog<TViewModel, TResult, in TInput> where TViewModel : class, IDialogViewModel<TResult>
{
    /// <summary>Shows the dialog for <paramref name="input"/> and gives its answer.</summary>
    Task<TResult> ShowAsync(TInput input);
}
