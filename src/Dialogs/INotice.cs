namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Shows the user a notice of type <typeparamref name="TNotice"/>.
/// </summary>
public interface INotice<in TNotice>
{
    /// <summary>Shows the notice and waits until it is closed.</summary>
    Task ShowAsync(TNotice notice);
}
