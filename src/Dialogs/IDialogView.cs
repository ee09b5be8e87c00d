namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// The view of one dialog type.
/// </summary>
public interface IDialogView<in TViewModel> where TViewModel : class, IDialogViewModel
{
    /// <summary>
    /// The view model the view shows.
    /// </summary>
    TViewModel ViewModel { set; }
}
