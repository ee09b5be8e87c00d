using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.Presentation.Dialogs;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The view model of the TelreZo set-up tip.
/// </summary>
public sealed partial class TelreZoSetupTipViewModel : ObservableObject, IDialogViewModel<TelreZoSetupTipAnswer>
{
    private readonly IDialogSession<TelreZoSetupTipAnswer> session;

    /// <summary>
    /// Begins a view of the set-up tip.
    /// </summary>
    /// <param name="session">The session; it is closed with <see cref="TelreZoSetupTipAnswer.SetUp"/> for
    /// "Set up TelreZo", and without an answer otherwise.</param>
    public TelreZoSetupTipViewModel(IDialogSession<TelreZoSetupTipAnswer> session)
    {
        ArgumentNullException.ThrowIfNull(session);
        this.session = session;
    }

    /// <inheritdoc />
    public TelreZoSetupTipAnswer ResultWhenDismissed => TelreZoSetupTipAnswer.NotNow;

    /// <summary>Says the user wants to set TelreZo up.</summary>
    [RelayCommand]
    private void SetUp()
    {
        // Closing with SetUp is the only path that yields that answer; any other close, including
        // dismissal, yields NotNow.
        session.Close(TelreZoSetupTipAnswer.SetUp);
    }

    /// <summary>Closes the tip without setting TelreZo up.</summary>
    [RelayCommand]
    private void NotNow()
    {
        // Closing without an answer makes the session fall back to ResultWhenDismissed, so "Not
        // now" and dismissing the tip give the same NotNow result.
        session.Close();
    }
}
