using System;
using System.Threading.Tasks;

namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Asks a question in a message box, with the words and answers resolved from the
/// <see cref="IMessageBoxWording{TQuestion, TAnswer}"/> registered for the question's type.
/// </summary>
/// <remarks>
/// One <see cref="MessageBoxViewModel"/> serves every question, so the answer is
/// boxed in the <see cref="MessageBoxContent"/> and cast back here.
/// </remarks>
public sealed class MessageBoxQuestion<TQuestion, TAnswer> : IQuestion<TQuestion, TAnswer>
{
    private readonly IAnsweringDialog<MessageBoxViewModel, MessageBoxAnswer, MessageBoxContent> dialog;
    private readonly IMessageBoxWording<TQuestion, TAnswer> wording;

    /// <summary>Wires the dialog and its wording.</summary>
    /// <param name="dialog">The dialog a question is asked through.</param>
    /// <param name="wording">The wording a question's words and answer are resolved from.</param>
    public MessageBoxQuestion(
        IAnsweringDialog<MessageBoxViewModel, MessageBoxAnswer, MessageBoxContent> dialog,
        IMessageBoxWording<TQuestion, TAnswer> wording)
    {
        ArgumentNullException.ThrowIfNull(dialog);
        ArgumentNullException.ThrowIfNull(wording);
        this.dialog = dialog;
        this.wording = wording;
    }

    /// <summary>
    /// Shows the question to its user and waits for the answer, cast back to
    /// <typeparamref name="TAnswer"/>.
    /// </summary>
    /// <param name="question">The question the dialog is about.</param>
    public async Task<TAnswer> AskAsync(TQuestion question)
    {
        // A null question is refused before the wording is asked to word it.
        ArgumentNullException.ThrowIfNull(question);
        var content = MessageBoxContent.Of(wording.Word(question));
        content.ThrowIfUnanswerable(typeof(TQuestion), wording.GetType());
        // ConfigureAwait(true) resumes the caller on its captured context, which UI code expects.
        var answer = await dialog.ShowAsync(content).ConfigureAwait(true);
        // The boxed value comes from one of the wording's own buttons or its dismissed answer, so
        // its runtime type is the TAnswer the wording was built with. A null Value cast to a
        // value-type TAnswer throws.
        return (TAnswer)answer.Value!;
    }
}
