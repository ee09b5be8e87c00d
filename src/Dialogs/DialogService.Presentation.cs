/*
 * Shows dialogs by viewmodel type. Each ShowAsync overload feeds one of two RunAsync methods.
 * These make a fresh scope from the factory, link the scope's host to this service's host as owner
 * and chain, build the surface from the single matching registration, and await the presenter
 * until the dialog closes. The answering variant then reads the host's result, or falls back to
 * the viewmodel's dismissal value. The surface and then the scope are disposed on every path. The
 * sessions let a viewmodel close its host, and Dispose makes them unusable.
 */
#nullable disable
namespace QuareFen.Presentation.Dialogs
{
    /// <summary>
    /// Runs a dialog by asking its host's presenter to show it. One per composition root, pushed in
    /// from it - the root alone knows how to make a scope. Standing behind each of
    /// <see cref="Dialog{TViewModel}"/> and its siblings, so the viewmodels that ask for a dialog
    /// get these typed rather than the service itself.
    /// </summary>
    public sealed class DialogService
    {
        /// <summary>
        /// Called once per showing, so each concurrent dialog gets its own scope and host.
        /// </summary>
        private readonly Func<IDialogScope> scopeFactory;
        /// <summary>
        /// The host of the dialog this service shows from; a new dialog is owned by whatever it is
        /// showing and shares its chain.
        /// </summary>
        private readonly DialogHost host;
        private readonly IDialogPresenter presenter;

        public DialogService(Func<IDialogScope> scopeFactory, DialogHost host, IDialogPresenter presenter)
        {
            ArgumentNullException.ThrowIfNull(scopeFactory);
            ArgumentNullException.ThrowIfNull(host);
            ArgumentNullException.ThrowIfNull(presenter);

            this.scopeFactory = scopeFactory;
            this.host = host;
            this.presenter = presenter;
        }

        /// <summary>
        /// Asked for before the dialog is shown, so composing a dialog with nothing to show it
        /// fails where the composition is asked rather than while a user is waiting on it.
        /// </summary>
        internal void EnsureRegistered(Type viewModelType, Type inputType)
        {
            ArgumentNullException.ThrowIfNull(viewModelType);

            // FindSingle throws on a duplicate registration, so duplicates also fail here. The
            // input type must match exactly, with null meaning no input, so a registration with an
            // input fails an argument-less request and the reverse.
            var registration = FindSingle(this.host, viewModelType);
            if (registration is null || registration.InputType != inputType)
                throw NotRegistered(viewModelType, inputType);
        }

        internal Task ShowAsync<TViewModel>()
            where TViewModel : class, IDialogViewModel =>
            this.RunAsync(typeof(TViewModel), null, null);

        internal Task ShowAsync<TViewModel, TInput>(TInput input)
            where TViewModel : class, IDialogViewModel =>
            this.RunAsync(typeof(TViewModel), typeof(TInput), input);

        internal Task<TResult> ShowAsync<TViewModel, TResult>()
            where TViewModel : class, IDialogViewModel<TResult> =>
            this.RunAsync<TResult>(typeof(TViewModel), null, null);

        internal Task<TResult> ShowAsync<TViewModel, TResult, TInput>(TInput input)
            where TViewModel : class, IDialogViewModel<TResult> =>
            this.RunAsync<TResult>(typeof(TViewModel), typeof(TInput), input);

        private async Task RunAsync(Type viewModelType, Type inputType, object input)
        {
            var scope = this.scopeFactory();
            DialogSurface surface = null;
            try
            {
                // If Open throws, surface stays null and only the scope is disposed.
                surface = this.Open(scope, viewModelType, inputType, input);
                // Resumes on the captured context, so the disposal below runs where the dialog was
                // shown.
                await this.PresentAsync(surface, scope.Host).ConfigureAwait(true);
            }
            finally
            {
                // The surface is disposed before the scope it was created within.
                surface?.Dispose();
                scope.Dispose();
            }
        }

        private async Task<TResult> RunAsync<TResult>(Type viewModelType, Type inputType, object input)
        {
            var scope = this.scopeFactory();
            DialogSurface surface = null;
            try
            {
                surface = this.Open(scope, viewModelType, inputType, input);
                await this.PresentAsync(surface, scope.Host).ConfigureAwait(true);

                // A result set through the session wins. A dialog closed without one, for example
                // by DialogSession<TResult>.Close(), returns the viewmodel's ResultWhenDismissed.
                // A stored object that is not a TResult makes the cast throw.
                return scope.Host.HasResult
                    ? (TResult)scope.Host.Result
                    : ((IDialogViewModel<TResult>)surface.ViewModel).ResultWhenDismissed;
            }
            finally
            {
                surface?.Dispose();
                scope.Dispose();
            }
        }

        private DialogSurface Open(IDialogScope scope, Type viewModelType, Type inputType, object input)
        {
            // The scope's host, not this service's host, receives the new showing.
            var boundHost = scope.Host;

            // the new dialog is owned by whatever this service's host is showing
            boundHost.Owner.View = host.View;
            // When this service's host has no owner window, its view stands in as the window.
            boundHost.Owner.Window = host.Owner.Window ?? this.host.View;

            // Sharing the chain lets OpenDialogs count every dialog nested from the same first
            // host.
            boundHost.Chain = host.Chain;

            // Looked up on the scope's host, since its registrations are what this showing can
            // create; finding none throws the not-registered error.
            var registration = FindSingle(boundHost, viewModelType)
                               ?? throw NotRegistered(viewModelType, inputType);
            var surface = registration.Create(input);
            // Set before presenting so the presenter finds the view on the host.
            boundHost.View = surface.View;
            return surface;
        }

        private async Task PresentAsync(DialogSurface surface, DialogHost host)
        {
            // Enter before presenting and Leave in finally keep the count balanced even when the
            // presenter throws or is cancelled.
            host.Chain.Enter();
            try
            {
                await this.presenter.PresentAsync(surface, host).ConfigureAwait(true);
            }
            finally
            {
                host.Chain.Leave();
            }
        }

        /// <summary>
        /// More than one registration for a dialog is a composition error.
        /// </summary>
        private static IDialogRegistration FindSingle(DialogHost host, Type viewModelType)
        {
            IDialogRegistration found = null;

            // The loop never stops at the first match, so any second match is found and throws.
            foreach (var registration in host.Registrations)
            {
                if (registration.ViewModelType != viewModelType)
                    continue;

                if (found is not null)
                    throw new InvalidOperationException(
                        viewModelType.Name + " is registered as a dialog more than once.");

                found = registration;
            }

            // Null when nothing matches; callers turn that into the not-registered error.
            return found;
        }

        private static InvalidOperationException NotRegistered(Type viewModelType, Type inputType)
        {
            // The message names the registration and binding shapes to add, with the input type
            // only when one is expected.
            var name = DisplayName(viewModelType);
            var registration = inputType is null
                ? $"DialogRegistration<{name}, TView>"
                : $"DialogRegistration<{name}, TView, {DisplayName(inputType)}>";
            var binding = inputType is null
                ? $"AddDialog<{name}, TView>()"
                : $"AddDialog<{name}, TView, {DisplayName(inputType)}>()";
            var overInput = inputType is null ? string.Empty : $" over {DisplayName(inputType)}";

            return new InvalidOperationException(
                $"{name} is not registered as a dialog{overInput}. Under Pure.DI add " +
                $".Bind<IDialogRegistration>(Tag.Type).As(Scoped).To<{registration}>() to the host's composition, " +
                $"beside the dialog's DialogKey row; under the Unity registrar add services.{binding}; " +
                "TView is the view that renders it.");
        }

        private static string DisplayName(Type type)
        {
            if (!type.IsGenericType)
                return type.Name;

            var name = type.Name;
            // Strips the arity suffix and recurses into the arguments, e.g. Dictionary`2 of String
            // and List`1 of Int32 gives "Dictionary<String, List<Int32>>".
            var backquote = name.IndexOf('`', StringComparison.Ordinal);
            var arguments = Array.ConvertAll(type.GetGenericArguments(), DisplayName);
            return (backquote < 0 ? name : name[..backquote]) + "<" + string.Join(", ", arguments) + ">";
        }
    }

    /// <summary>
    /// Lets a dialog's viewmodel close the dialog it is shown in.
    /// </summary>
    public sealed class DialogSession : IDialogSession, IDisposable
    {
        private readonly DialogHost host;
        /// <summary>
        /// Set by Dispose; after that Close throws instead of closing the host.
        /// </summary>
        private bool isDisposed;

        public DialogSession(DialogHost host)
        {
            ArgumentNullException.ThrowIfNull(host);
            this.host = host;
        }

        public void Close()
        {
            this.ThrowIfDisposed();
            this.host.Close();
        }

        /// <summary>
        /// Only marks the session; the host is not closed or touched.
        /// </summary>
        public void Dispose() => this.isDisposed = true;

        private void ThrowIfDisposed()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(nameof(DialogSession),
                    "This dialog has already gone. Something outlived it and is still holding " +
                    "its session - usually a view model kept alive by a subscription it never " +
                    "left, or work started by the dialog that finished after it closed.");
        }
    }

    /// <inheritdoc cref="DialogSession" />
    public sealed class DialogSession<TResult> : IDialogSession<TResult>, IDisposable
    {
        private readonly DialogHost host;
        private bool isDisposed;

        public DialogSession(DialogHost host)
        {
            ArgumentNullException.ThrowIfNull(host);
            this.host = host;
        }

        public void Close()
        {
            this.ThrowIfDisposed();
            this.host.Close();
        }

        public void Close(TResult result)
        {
            this.ThrowIfDisposed();
            // The result is set before Close because SetResult ignores anything given once the
            // host is closed. If a result was already set, this one is dropped but the host still
            // closes.
            this.host.SetResult(result);
            this.host.Close();
        }

        public void Dispose() => this.isDisposed = true;

        private void ThrowIfDisposed()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException("DialogSession<" + typeof(TResult).Name + ">",
                    "This dialog has already gone. Something outlived it and is still holding " +
                    "its session - usually a view model kept alive by a subscription it never " +
                    "left, or work started by the dialog that finished after it closed.");
        }
    }
}
