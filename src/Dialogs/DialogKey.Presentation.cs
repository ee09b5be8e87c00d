namespace QuareFen.Presentation.Dialogs
{
    /// <summary>
    /// One row of a composition's table of dialogs, naming a viewmodel that can be shown.
    /// </summary>
    public sealed class DialogKey<TViewModel>
        : IDialogRegistration<TViewModel>
        where TViewModel : class, IDialogViewModel;

    /// <inheritdoc />
    public sealed class DialogKey<TViewModel, TInput>
        : IDialogRegistration<TViewModel, TInput>
        where TViewModel : class, IDialogViewModel;
}
