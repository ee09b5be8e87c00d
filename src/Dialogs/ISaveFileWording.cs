namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Turns a save request into the text of its picker, so each application decides the
/// titles and filters and the dispatcher presents the picker.
/// </summary>
/// <typeparam name="TRequest">The save request type.</typeparam>
public interface ISaveFileWording<in TRequest>
{
    /// <summary>
    /// Words the request.
    /// </summary>
    /// <param name="request">The save request to word.</param>
    /// <returns>The wording of the picker.</returns>
    SaveFileText Word(TRequest request);
}
