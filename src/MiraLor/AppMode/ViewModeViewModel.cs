/*
 * Wraps a ViewModeService so its four view and editing flags can be bound, reading each flag live
 * from the service and raising all four notifications whenever the service signals a change.
 */
namespace MiraLor.AppMode;

using System;
using CommunityToolkit.Mvvm.ComponentModel;

public class ViewModeViewModel : ObservableObject
{
    private readonly ViewModeService viewMode;

    public ViewModeViewModel(ViewModeService viewMode)
    {
        this.viewMode = viewMode ?? throw new ArgumentNullException(nameof(viewMode));
        this.viewMode.Changed += this.ViewModeChanged;
    }

    public bool IsUserViewMode => this.viewMode.IsUserViewMode;

    public bool IsViewMode => this.viewMode.IsViewMode;

    public bool IsEditingRestricted => this.viewMode.IsEditingRestricted;

    public bool IsEditingEnabled => this.viewMode.IsEditingEnabled;

    /// <summary>
    /// The service's event does not say which flag changed, so every flag is notified.
    /// </summary>
    private void ViewModeChanged(object? sender, EventArgs e)
    {
        this.OnPropertyChanged(nameof(this.IsUserViewMode));
        this.OnPropertyChanged(nameof(this.IsViewMode));
        this.OnPropertyChanged(nameof(this.IsEditingRestricted));
        this.OnPropertyChanged(nameof(this.IsEditingEnabled));
    }
}
