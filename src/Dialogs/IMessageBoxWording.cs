namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Turns a notice request into the text the notice speaks, so each application decides
/// the words and the buttons and the dispatcher shows them.
/// </summary>
/// <typeparam name="TNotice">The notice request type.</typeparam>
public interface IMessageBoxWording<in TNotice>
{
    /// <summary>
    /// Words the request.
    /// </summary>
    /// <param name="notice">The notice request to word.</param>
    /// <returns>The wording of the notice.</returns>
    MessageBoxText Word(TNotice notice);
}

/// <summary>
/// Turns a question request into the text the question speaks, mapping each pressed
/// button back to the answer the asking code handles.
/// </summary>
/// <typeparam name="TQuestion">The question request type.</typeparam>
/// <typeparam name="TAnswer">The answer type the question returns.</typeparam>
public interface IMessageBoxWording<in TQuestion, TAnswer>
{
    /// <summary>
    /// Words the request with labeled answers.
    /// </summary>
    /// <param name="question">The question request to word.</param>
    /// <returns>The wording of the question and its answers.</returns>
    MessageBoxText<TAnswer> Word(TQuestion question);
}
