namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Asks the user a question of type <typeparamref name="TQuestion"/>.
/// </summary>
public interface IQuestion<in TQuestion, TAnswer>
{
    /// <summary>Asks the question and gives the answer.</summary>
    Task<TAnswer> AskAsync(TQuestion question);
}
