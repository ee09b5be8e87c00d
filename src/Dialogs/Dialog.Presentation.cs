#nullable disable
namespace QuareFen.Presentation.Dialogs
{
    /// <summary>
    /// An argument-less dialog, shown with <see cref="ShowAsync"/>.
    /// </summary>
    public sealed class Dialog<TViewModel> : IDialog<TViewModel>
        where TViewModel : class, IDialogViewModel
    {
        private readonly DialogService service;

        /// <summary>
        /// The constructor the container supplies. Asking for a dialog that is not registered
        /// fails here rather than at show.
        /// </summary>
        public Dialog(DialogService service, IDialogRegistration<TViewModel> registration)
        {
            ArgumentNullException.ThrowIfNull(service);
            ArgumentNullException.ThrowIfNull(registration);
            // Fails at construction when no matching registration is found, so a bad composition
            // shows up when the dialog is injected, not when it is shown.
            service.EnsureRegistered(typeof(TViewModel), null);
            this.service = service;
        }

        /// <summary>
        /// Each call makes a new scope, so the same instance can be shown again or more than once
        /// at a time.
        /// </summary>
        public Task ShowAsync() => service.ShowAsync<TViewModel>();
    }

    /// <inheritdoc />
    /// <remarks>
    /// Every concurrent instance of this dialog holds its own scope and its own host.
    /// </remarks>
    public sealed class Dialog<TViewModel, TInput> : IDialog<TViewModel, TInput>
        where TViewModel : class, IDialogViewModel
    {
        private readonly DialogService service;

        public Dialog(DialogService service, IDialogRegistration<TViewModel, TInput> registration)
        {
            ArgumentNullException.ThrowIfNull(service);
            ArgumentNullException.ThrowIfNull(registration);
            // The input type has to match the registration exactly. A derived or base type counts
            // as not registered.
            service.EnsureRegistered(typeof(TViewModel), typeof(TInput));
            this.service = service;
        }

        public Task ShowAsync(TInput input) => service.ShowAsync<TViewModel, TInput>(input);
    }

    /// <summary>
    /// A dialog that gives back a <typeparamref name="TResult"/> - yes/no, the chosen file,
    /// the picked tab - shown with <see cref="ShowAsync"/>.
    /// </summary>
    public sealed class AnsweringDialog<TViewModel, TResult> : IAnsweringDialog<TViewModel, TResult>
        where TViewModel : class, IDialogViewModel<TResult>
    {
        private readonly DialogService service;

        public AnsweringDialog(
            DialogService service,
            IDialogRegistration<TViewModel> registration)
        {
            ArgumentNullException.ThrowIfNull(service);
            ArgumentNullException.ThrowIfNull(registration);
            // A null input type means the registration must take no input; one that takes input is
            // refused here.
            service.EnsureRegistered(typeof(TViewModel), null);
            this.service = service;
        }

        /// <summary>
        /// A dismissed dialog with no result gets the viewmodel's ResultWhenDismissed.
        /// </summary>
        public Task<TResult> ShowAsync() => service.ShowAsync<TViewModel, TResult>();
    }

    /// <inheritdoc cref="AnsweringDialog{TViewModel,TResult}" />
    /// <remarks>
    /// Every concurrent instance of this dialog holds its own scope and its own host.
    /// </remarks>
    public sealed class AnsweringDialog<TViewModel, TResult, TInput>
        : IAnsweringDialog<TViewModel, TResult, TInput>
        where TViewModel : class, IDialogViewModel<TResult>
    {
        private readonly DialogService service;

        public AnsweringDialog(
            DialogService service,
            IDialogRegistration<TViewModel, TInput> registration)
        {
            ArgumentNullException.ThrowIfNull(service);
            ArgumentNullException.ThrowIfNull(registration);
            service.EnsureRegistered(typeof(TViewModel), typeof(TInput));
            this.service = service;
        }

        public Task<TResult> ShowAsync(TInput input) =>
            service.ShowAsync<TViewModel, TResult, TInput>(input);
    }
}
