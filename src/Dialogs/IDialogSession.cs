namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Lets a dialog's view model close the dialog it is shown in.
/// </summary>
public interface IDialogSession
{
    /// <summary>Closes the dialog.</summary>
    void Close();
}

/// <summary>
/// Lets a dialog's view model close the dialog it is shown in, with or without an answer.
/// </summary>
public interface IDialogSession<in TResult>
{
    /// <summary>Closes the dialog without an answer.</summary>
    void Close();

    /// <summary>Closes the dialog with <paramref name="result"/>.</summary>
    void Close(TResult result);
}
