namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Turns a pick request into the text of its picker, so each application decides the
/// titles and filters and the dispatcher presents the picker.
/// </summary>
/// <typeparam name="TRequest">The pick request type.</typeparam>
public interface IOpenFileWording<in TRequest>
{
    /// <summary>
    /// Words the request.
    /// </summary>
    /// <param name="request">The pick request to word.</param>
    /// <returns>The wording of the picker.</returns>
    OpenFileText Word(TRequest request);
}
