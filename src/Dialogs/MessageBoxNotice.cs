using System;
using System.Threading.Tasks;

namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Shows a notice in a message box, with the words resolved from the
/// <see cref="IMessageBoxWording{TNotice}"/> registered for the notice's type.
/// </summary>
public sealed class MessageBoxNotice<TNotice> : INotice<TNotice>
{
    private readonly IAnsweringDialog<MessageBoxViewModel, MessageBoxAnswer, MessageBoxContent> dialog;
    private readonly IMessageBoxWording<TNotice> wording;

    /// <summary>Wires the dialog and its wording.</summary>
    /// <param name="dialog">The dialog a notice is shown through.</param>
    /// <param name="wording">The wording a notice's words are resolved from.</param>
    public MessageBoxNotice(
        IAnsweringDialog<MessageBoxViewModel, MessageBoxAnswer, MessageBoxContent> dialog,
        IMessageBoxWording<TNotice> wording)
    {
        ArgumentNullException.ThrowIfNull(dialog);
        ArgumentNullException.ThrowIfNull(wording);
        this.dialog = dialog;
        this.wording = wording;
    }

    /// <summary>
    /// Shows the notice to its user. The answer is discarded.
    /// </summary>
    /// <param name="notice">The notice the dialog is about.</param>
    public async Task ShowAsync(TNotice notice)
    {
        // A null notice is refused before the wording is asked to word it.
        ArgumentNullException.ThrowIfNull(notice);
        var content = MessageBoxContent.Of(wording.Word(notice));
        // The check runs on every showing, because the wording can build different buttons for
        // each notice.
        content.ThrowIfUnanswerable(typeof(TNotice), wording.GetType());
        // The notice's single button has a null answer, so the result carries nothing worth
        // keeping. ConfigureAwait(true) resumes on the captured context, as UI code needs.
        _ = await dialog.ShowAsync(content).ConfigureAwait(true);
    }
}
