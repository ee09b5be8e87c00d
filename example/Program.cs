// The host's part, on the console: a DialogService composed with the smallest
// presenter, view, scope and wording, asking one yes-or-no question in a message box.
using QuareFen.Core.Contracts;
using QuareFen.Presentation.Dialogs;

var key = new DialogKey<MessageBoxViewModel, MessageBoxContent>();

// Each showing gets a new scope: its own host, holding the one registration for the message box.
IDialogScope NewScope()
{
    var registrations = new List<IDialogRegistration>();
    var host = new DialogHost(registrations);
    registrations.Add(new DialogRegistration<MessageBoxViewModel, ConsoleView, MessageBoxContent>(
        key,
        content =>
        {
            var session = new DialogSession<MessageBoxAnswer>(host);
            return new Owned<MessageBoxViewModel>(new MessageBoxViewModel(content, session), session);
        },
        () => new ConsoleView()));
    return new ConsoleScope(host);
}

var service = new DialogService(NewScope, NewScope().Host, new ConsolePresenter());
var dialog = new AnsweringDialog<MessageBoxViewModel, MessageBoxAnswer, MessageBoxContent>(service, key);
var question = new MessageBoxQuestion<string, YesNo>(dialog, new SaveChangesWording());

var answer = await question.AskAsync("Report.docx");
Console.WriteLine($"Answer: {answer}");

/// <summary>Words the question whether to save a document.</summary>
sealed class SaveChangesWording : IMessageBoxWording<string, YesNo>
{
    public MessageBoxText<YesNo> Word(string document) =>
        MessageBoxText.YesNo("Save changes", $"Save the changes to {document}?", MessageBoxSeverity.Question);
}

/// <summary>The view: the presenter reads the view model from the surface, so the view keeps nothing.</summary>
sealed class ConsoleView : IDialogView<MessageBoxViewModel>
{
    public MessageBoxViewModel ViewModel { set { } }
}

/// <summary>A scope that owns nothing but its host.</summary>
sealed class ConsoleScope(DialogHost host) : IDialogScope
{
    public DialogHost Host { get; } = host;

    public void Dispose()
    {
    }
}

/// <summary>
/// Prints the message box and runs the command of the button whose number is typed; without
/// input it takes the default button, or dismisses the box when it has none.
/// </summary>
sealed class ConsolePresenter : IDialogPresenter
{
    public Task PresentAsync(DialogSurface surface, DialogHost host)
    {
        var viewModel = (MessageBoxViewModel)surface.ViewModel;
        var content = viewModel.Content;
        Console.WriteLine($"{content.Title}: {content.Message}");
        for (var i = 0; i < content.Buttons.Count; i++)
        {
            var label = content.Buttons[i].Label;
            Console.WriteLine($"  {i + 1}. {label.Text ?? label.Kind.ToString()}{(i == content.DefaultButtonIndex ? " (default)" : "")}");
        }

        var chosen = int.TryParse(Console.In.ReadLine(), out var number) ? number - 1 : content.DefaultButtonIndex;
        if (chosen >= 0 && chosen < viewModel.Answers.Count)
            viewModel.Answers[chosen].Execute(null);
        else
            host.Close();
        return Task.CompletedTask;
    }
}
