/*
 * Carries one open dialog's view model and view, together with an ownership handle that disposal
 * releases.
 */
using System;

namespace QuareFen.Presentation.Dialogs;

public sealed class DialogSurface : IDisposable
{
    private readonly IDisposable ownership;

    public DialogSurface(IDialogViewModel viewModel, object view, IDisposable ownership)
    {
        ArgumentNullException.ThrowIfNull(viewModel);
        ArgumentNullException.ThrowIfNull(view);
        ArgumentNullException.ThrowIfNull(ownership);

        ViewModel = viewModel;
        View = view;
        this.ownership = ownership;
    }

    public IDialogViewModel ViewModel { get; }

    public object View { get; }

    /// <summary>
    /// Disposal goes only to the ownership handle, which DialogRegistration supplies as the view
    /// model's Owned wrapper.
    /// </summary>
    public void Dispose()
    {
        ownership.Dispose();
    }
}
