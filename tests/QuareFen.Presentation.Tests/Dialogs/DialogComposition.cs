/*
 * Composes a DialogService for the dialog tests and records what each showing does. Every host,
 * whether the root made here or the one a new scope gets for each showing, carries its own
 * message-box, open-file and save-file registrations. Each registration makes a typed session on
 * its host, records it in Sessions, and makes that session the owner of the view model. The
 * presenter notes how many dialogs the host's chain has open, hands the view model and host to the
 * test's user action, then waits for the host to close. The user action must therefore lead to a
 * close, by an answer or by Close, or the showing never ends.
 */
using QuareFen.Core.Contracts;
using QuareFen.Presentation.Dialogs;

namespace QuareFen.Presentation.Tests.Dialogs;

/// <summary>
/// The host's part, as the example composes it: a scope with its own host per showing, one
/// registration per dialog view model, a DialogSession owning each view model, and a presenter
/// that hands the view model to the test's user and waits for the host to close.
/// </summary>
sealed class DialogComposition
{
    /// <summary>
    /// The keys are static, so every composition and every test shares the same key objects.
    /// </summary>
    public static readonly DialogKey<MessageBoxViewModel, MessageBoxContent> MessageBox = new();
    public static readonly DialogKey<OpenFileDialogViewModel, OpenFileContent> OpenFile = new();
    public static readonly DialogKey<SaveFileDialogViewModel, SaveFileContent> SaveFile = new();

    /// <summary>
    /// The host is passed along with the view model so a test can close the dialog without giving
    /// an answer.
    /// </summary>
    private readonly Action<IDialogViewModel, DialogHost> user;

    public DialogComposition(Action<IDialogViewModel, DialogHost> user)
    {
        this.user = user;
        Host = NewHost();
        // Host is built before the service because the service takes it as its root host.
        Service = new DialogService(NewScope, Host, new Presenter(this));
    }

    public DialogHost Host { get; }
    public DialogService Service { get; }
    /// <summary>
    /// A scope is added only when a showing gets as far as needing one, so a dialog refused
    /// beforehand adds nothing.
    /// </summary>
    public List<Scope> Scopes { get; } = [];
    /// <summary>
    /// This holds every session made by any host's registrations, in order of creation.
    /// </summary>
    public List<IDisposable> Sessions { get; } = [];
    /// <summary>
    /// One entry is added per presentation, counted before the user action runs.
    /// </summary>
    public List<int> OpenDialogsWhilePresenting { get; } = [];

    public IAnsweringDialog<MessageBoxViewModel, MessageBoxAnswer, MessageBoxContent> MessageBoxDialog() => new AnsweringDialog<MessageBoxViewModel, MessageBoxAnswer, MessageBoxContent>(Service, MessageBox);
    public IAnsweringDialog<OpenFileDialogViewModel, FileDialogAnswer, OpenFileContent> OpenFileDialog() => new AnsweringDialog<OpenFileDialogViewModel, FileDialogAnswer, OpenFileContent>(Service, OpenFile);
    public IAnsweringDialog<SaveFileDialogViewModel, FileDialogAnswer, SaveFileContent> SaveFileDialog() => new AnsweringDialog<SaveFileDialogViewModel, FileDialogAnswer, SaveFileContent>(Service, SaveFile);

    private IDialogScope NewScope()
    {
        var scope = new Scope(NewHost());
        Scopes.Add(scope);
        return scope;
    }

    private DialogHost NewHost()
    {
        var registrations = new List<IDialogRegistration>();
        // The registrations list is filled after the host takes it; the factories capture this
        // host so their sessions close it.
        var host = new DialogHost(registrations);
        registrations.Add(Register<MessageBoxViewModel, MessageBoxContent, MessageBoxAnswer>(MessageBox, host, (c, s) => new(c, s)));
        registrations.Add(Register<OpenFileDialogViewModel, OpenFileContent, FileDialogAnswer>(OpenFile, host, (c, s) => new(c, s)));
        registrations.Add(Register<SaveFileDialogViewModel, SaveFileContent, FileDialogAnswer>(SaveFile, host, (c, s) => new(c, s)));
        return host;
    }

    /// <summary>
    /// The view model gets the input and a session answering with TResult, and Owned makes the
    /// session the view model's owner; the view factory returns a View that holds nothing.
    /// </summary>
    private DialogRegistration<TViewModel, View<TViewModel>, TInput> Register<TViewModel, TInput, TResult>(
        DialogKey<TViewModel, TInput> key, DialogHost host, Func<TInput, DialogSession<TResult>, TViewModel> make)
        where TViewModel : class, IDialogViewModel =>
        new(key, input =>
        {
            var session = new DialogSession<TResult>(host);
            Sessions.Add(session);
            return new Owned<TViewModel>(make(input, session), session);
        }, () => new View<TViewModel>());

    public sealed class View<TViewModel> : IDialogView<TViewModel> where TViewModel : class, IDialogViewModel
    {
        /// <summary>
        /// The setter discards the view model, because these tests never render a view.
        /// </summary>
        public TViewModel ViewModel { set { } }
    }

    public sealed class Scope(DialogHost host) : IDialogScope
    {
        public DialogHost Host { get; } = host;
        public bool Disposed { get; private set; }
        /// <summary>
        /// Dispose only raises the flag, which the tests check after each showing.
        /// </summary>
        public void Dispose() => Disposed = true;
    }

    private sealed class Presenter(DialogComposition composition) : IDialogPresenter
    {
        public async Task PresentAsync(DialogSurface surface, DialogHost host)
        {
            composition.OpenDialogsWhilePresenting.Add(host.Chain.OpenDialogs);
            composition.user(surface.ViewModel, host);
            // Awaiting Closed rather than returning makes the presenter finish only once the host
            // has been closed.
            await host.Closed;
        }
    }
}
