using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace QuareFen.Presentation.Dialogs;

#region Models

/// <summary>A message box button: its label and the result it gives when chosen.</summary>
public sealed record MessageBoxButton<TResult>(MessageBoxLabel Label, TResult Result);

/// <summary>
/// <para>The wording of a message box whose buttons each give a result of <typeparamref name="TResult"/>.</para>
/// <para><c>Dismissed</c> is the result when the box is closed without a button.</para>
/// </summary>
public sealed record MessageBoxText<TResult>
(
    string Title,
    string Message,
    MessageBoxSeverity Severity,
    IReadOnlyList<MessageBoxButton<TResult>> Buttons,
    TResult Dismissed,
    int DefaultButtonIndex = -1,
    string? AutomationId = null
);

/// <summary>
/// The wording of a message box with a single button. The static factory methods also build the standard
/// Yes/No, Yes/No/Cancel and OK/Cancel message boxes.
/// </summary>
public sealed record MessageBoxText(
    string Title,
    string Message,
    MessageBoxSeverity Severity,
    MessageBoxLabel Label)
{
    /// <summary>A notice with an <c>OK</c> button.</summary>
    public static MessageBoxText Ok(string title, string message, MessageBoxSeverity severity)
        => new(title, message, severity, MessageBoxLabel.Standard(StandardLabel.Ok));

    /// <summary>A notice: close the dialog.</summary>
    public static MessageBoxText Close(string title, string message, MessageBoxSeverity severity)
        => new(title, message, severity, MessageBoxLabel.Standard(StandardLabel.Close));

    /// <summary>
    /// A question you answer yes or no to. <c>Yes</c> is the default button; dismissing the box answers <c>No</c>.
    /// </summary>
    public static MessageBoxText<YesNo> YesNo(string title, string message, MessageBoxSeverity severity)
        => new(title, message, severity,
            [new MessageBoxButton<YesNo>(MessageBoxLabel.Standard(StandardLabel.Yes), QuareFen.Presentation.Dialogs.YesNo.Yes),
            new MessageBoxButton<YesNo>(MessageBoxLabel.Standard(StandardLabel.No), QuareFen.Presentation.Dialogs.YesNo.No)],
            QuareFen.Presentation.Dialogs.YesNo.No,
            DefaultButtonIndex: 0);

    /// <summary>Yes, No or Cancel, with Yes the default; dismissing the box answers Cancel.</summary>
    public static MessageBoxText<YesNoCancel> YesNoCancel(string title, string message, MessageBoxSeverity severity)
        => new(title, message, severity,
            [new MessageBoxButton<YesNoCancel>(MessageBoxLabel.Standard(StandardLabel.Yes), QuareFen.Presentation.Dialogs.YesNoCancel.Yes),
            new MessageBoxButton<YesNoCancel>(MessageBoxLabel.Standard(StandardLabel.No), QuareFen.Presentation.Dialogs.YesNoCancel.No),
            new MessageBoxButton<YesNoCancel>(MessageBoxLabel.Standard(StandardLabel.Cancel), QuareFen.Presentation.Dialogs.YesNoCancel.Cancel)],
            QuareFen.Presentation.Dialogs.YesNoCancel.Cancel,
            DefaultButtonIndex: 0);

    /// <summary>A user-initiated action you can confirm or cancel; <c>OK</c> is the default.</summary>
    public static MessageBoxText<OkCancel> OkCancel(string title, string message, MessageBoxSeverity severity)
        => new(title, message, severity,
            [new MessageBoxButton<OkCancel>(MessageBoxLabel.Standard(StandardLabel.Ok), QuareFen.Presentation.Dialogs.OkCancel.Ok),
            new MessageBoxButton<OkCancel>(MessageBoxLabel.Standard(StandardLabel.Cancel), QuareFen.Presentation.Dialogs.OkCancel.Cancel)],
            QuareFen.Presentation.Dialogs.OkCancel.Cancel,
            DefaultButtonIndex: 0);
}

/// <summary>Asks the user for one file to open, worded for the request.</summary>
public sealed class OpenFileQuestion<TRequest>(
    IAnsweringDialog<OpenFileDialogViewModel, FileDialogAnswer, OpenFileContent> dialog,
    IOpenFileWording<TRequest> wording)
    : IOpenFileQuestion<TRequest>
{
    /// <summary>
    /// Null dependencies fail at construction, not on the first question.
    /// </summary>
    private readonly IAnsweringDialog<OpenFileDialogViewModel, FileDialogAnswer, OpenFileContent> dialog =
        dialog ?? throw new ArgumentNullException(nameof(dialog));

    private readonly IOpenFileWording<TRequest> wording =
        wording ?? throw new ArgumentNullException(nameof(wording));

    /// <inheritdoc cref="IOpenFileQuestion{TRequest}.AskAsync"/>
    public async Task<string?> AskAsync(TRequest request)
    {
        // The request is checked before any content is built, so a null request never opens a
        // dialog.
        ArgumentNullException.ThrowIfNull(request);

        // The same wording feeds both the single- and multi-file questions; only the multiSelect
        // flag differs.
        var content = OpenFileContent.For(wording, request, multiSelect: false);
        // ConfigureAwait(true) resumes on the captured context, so the caller gets the answer back
        // on the thread it asked from.
        var answer = await dialog.ShowAsync(content).ConfigureAwait(true);
        // A single-select dialog still answers with a list; an empty list, from a dismissal or an
        // empty pick, becomes null, and any paths past the first are ignored.
        return answer.Paths.Count > 0 ? answer.Paths[0] : null;
    }
}

/// <summary>Asks the user for one or more files to open, worded for the request.</summary>
public sealed class OpenFilesQuestion<TRequest>(
    IAnsweringDialog<OpenFileDialogViewModel, FileDialogAnswer, OpenFileContent> dialog,
    IOpenFileWording<TRequest> wording)
    : IOpenFilesQuestion<TRequest>
{
    private readonly IAnsweringDialog<OpenFileDialogViewModel, FileDialogAnswer, OpenFileContent> dialog =
        dialog ?? throw new ArgumentNullException(nameof(dialog));

    private readonly IOpenFileWording<TRequest> wording =
        wording ?? throw new ArgumentNullException(nameof(wording));

    /// <inheritdoc cref="IOpenFilesQuestion{TRequest}.AskAsync"/>
    public async Task<IReadOnlyList<string>> AskAsync(TRequest request)
    {
        // A null request throws before the dialog is shown.
        ArgumentNullException.ThrowIfNull(request);

        var content = OpenFileContent.For(wording, request, multiSelect: true);
        // ConfigureAwait(true) keeps the continuation on the caller's context, as in the
        // single-file question.
        var answer = await dialog.ShowAsync(content).ConfigureAwait(true);
        // The paths are returned as the dialog gave them, so a dismissal answers with an empty
        // list rather than null.
        return answer.Paths;
    }
}
#endregion

#region View models

/// <summary>
/// <para>
/// The view model for a message box: one command per button, in the order of the buttons.
/// </para>
/// <para>
/// Each command closes the <see cref="IDialogSession{TAnswer}"/> with its button's result.
/// </para>
/// </summary>
public sealed class MessageBoxViewModel : ObservableObject, IDialogViewModel<MessageBoxAnswer>
{
    /// <summary>Builds the view model from the wording and the session the host opened it in.</summary>
    public MessageBoxViewModel(MessageBoxContent content, IDialogSession<MessageBoxAnswer> session)
    {
        ArgumentNullException.ThrowIfNull(content);
        ArgumentNullException.ThrowIfNull(session);

        // Content is set before the commands are built; ResultWhenDismissed reads its Dismissed
        // value later.
        Content = content;

        // Capacity matches the button count since exactly one command is added per button.
        var commands = new List<ICommand>(content.Buttons.Count);
        foreach (var button in content.Buttons)
            {
                // One command per button, each closing with that button's own result; the commands
                // list keeps the same index as Content.Buttons.
                commands.Add(new RelayCommand(() => session.Close(new MessageBoxAnswer(button.Result))));
            }

        // Answers is built once here; buttons added to the content afterwards get no command.
        Answers = commands;
    }

    /// <summary>The wording: title, message, severity and the buttons with their labels.</summary>
    public MessageBoxContent Content { get; }

    /// <summary>One command per button in <see cref="Content"/>, in the same order.</summary>
    public IReadOnlyList<ICommand> Answers { get; }

    /// <inheritdoc cref="IDialogViewModel{TAnswer}.ResultWhenDismissed"/>
    public MessageBoxAnswer ResultWhenDismissed => new(Content.Dismissed);
}

/// <summary>
/// <para>The view model for an open-file dialog.</para>
/// </summary>
public sealed class OpenFileDialogViewModel : ObservableObject, IDialogViewModel<FileDialogAnswer>
{
    /// <summary>
    /// Kept so Pick can close the same session the host opened this view model in.
    /// </summary>
    private readonly IDialogSession<FileDialogAnswer> session;

    /// <summary>Builds the view model from the wording and the session the host opened it in.</summary>
    public OpenFileDialogViewModel(OpenFileContent content, IDialogSession<FileDialogAnswer> session)
    {
        ArgumentNullException.ThrowIfNull(content);
        ArgumentNullException.ThrowIfNull(session);

        Content = content;
        this.session = session;
    }

    /// <summary>The wording of the dialog.</summary>
    public OpenFileContent Content { get; }

    /// <inheritdoc cref="IDialogViewModel{TAnswer}.ResultWhenDismissed"/>
    public FileDialogAnswer ResultWhenDismissed => FileDialogAnswer.None;

    /// <summary>Closes the session with the paths the user picked.</summary>
    public void Pick(IReadOnlyList<string> paths)
    {
        // Null is rejected, but an empty list is passed through, closing the session the same way
        // a dismissal does.
        ArgumentNullException.ThrowIfNull(paths);
        session.Close(new FileDialogAnswer(paths));
    }
}

/// <summary>
/// Asks the user for a path to save to, worded for the request.
/// </summary>
public sealed class SaveFileQuestion<TRequest>(
    IAnsweringDialog<SaveFileDialogViewModel, FileDialogAnswer, SaveFileContent> dialog,
    ISaveFileWording<TRequest> wording)
    : ISaveFileQuestion<TRequest>
{
    /// <summary>
    /// A null dialog fails when the question is built, not when it is first asked.
    /// </summary>
    private readonly IAnsweringDialog<SaveFileDialogViewModel, FileDialogAnswer, SaveFileContent> dialog =
        dialog ?? throw new ArgumentNullException(nameof(dialog));

    private readonly ISaveFileWording<TRequest> wording =
        wording ?? throw new ArgumentNullException(nameof(wording));

    /// <inheritdoc cref="ISaveFileQuestion{TRequest}.AskAsync"/>
    public async Task<string?> AskAsync(TRequest request)
    {
        // A null request throws before any save dialog opens.
        ArgumentNullException.ThrowIfNull(request);

        var content = SaveFileContent.For(wording, request);
        // ConfigureAwait(true) brings the answer back on the context the question was asked from.
        var answer = await dialog.ShowAsync(content).ConfigureAwait(true);
        // Choose only ever closes with one path, so the first is the chosen one; a dismissed
        // dialog answers None, which maps to null here.
        return answer.Paths.Count > 0 ? answer.Paths[0] : null;
    }
}

/// <summary>
/// The view model for a save-file dialog.
/// </summary>
public sealed class SaveFileDialogViewModel : ObservableObject, IDialogViewModel<FileDialogAnswer>
{
    /// <summary>
    /// Kept so Choose can close the session the host opened this view model in.
    /// </summary>
    private readonly IDialogSession<FileDialogAnswer> session;

    /// <summary>Builds the view model from the wording and the session the host opened it in.</summary>
    public SaveFileDialogViewModel(SaveFileContent content, IDialogSession<FileDialogAnswer> session)
    {
        ArgumentNullException.ThrowIfNull(content);
        ArgumentNullException.ThrowIfNull(session);

        Content = content;
        this.session = session;
    }

    /// <summary>The wording of the dialog.</summary>
    public SaveFileContent Content { get; }

    /// <inheritdoc cref="IDialogViewModel{TAnswer}.ResultWhenDismissed"/>
    public FileDialogAnswer ResultWhenDismissed => FileDialogAnswer.None;

    /// <summary>Closes the session with the chosen path.</summary>
    public void Choose(string path)
    {
        // Null and empty paths throw, so a chosen path always closes the session with exactly one
        // entry.
        ArgumentException.ThrowIfNullOrEmpty(path);
        session.Close(new FileDialogAnswer([path]));
    }
}
#endregion

#region WPF boundary

/// <summary>
/// A WPF dialog filter is a single string: <c>"Word documents|*.docx;*.doc|Excel files|*.xlsx;*.xls"</c>.
/// </summary>
public static class WpfFileFilter
{
    /// <summary>Reads a WPF filter string into its types, in the order they were written.</summary>
    /// <exception cref="ArgumentNullException"><paramref name="filter"/> is null.</exception>
    public static IReadOnlyList<FileType> Parse(string filter)
    {
        ArgumentNullException.ThrowIfNull(filter);

        var types = new List<FileType>();
        var parts = filter.Split('|');

        // Entries come in description/extensions pairs; a pair with an empty description or no extensions is
        // skipped, as is a trailing description without extensions.
        for (var i = 0; i + 1 < parts.Length; i += 2)
        {
            // The description is trimmed, so a description of only spaces counts as empty and its
            // pair is skipped.
            var description = parts[i].Trim();
            // Each extension is trimmed and empty ones dropped, so "*.docx; ;*.doc" gives two
            // entries, and a pattern made only of separators counts as having none.
            var extensions = parts[i + 1].Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (description.Length > 0 && extensions.Length > 0)
                types.Add(new FileType(description, extensions));
        }

        // An empty or malformed filter yields an empty list, not an exception; for
        // "Docs|*.docx|Orphan" the list holds only "Docs".
        return types;
    }
}
#endregion
