using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen.Presentation.CloudFiles;

namespace QuareFen.Presentation.Settings;

/// <summary>
/// A Settings page that loads from and saves to the settings data.
/// </summary>
public interface ISettingsPageViewModel : IAsyncLoadable
{
    /// <summary>
    /// Whether the page may be left.
    /// </summary>
    Task<bool> ValidateAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Writes the page's state into the settings data.
    /// </summary>
    Task UpdateSourceAsync(object context, CancellationToken cancellationToken);

    /// <summary>
    /// Called when the page opens.
    /// </summary>
    Task ActivateAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Called when the page closes.
    /// </summary>
    Task DeactivateAsync(CancellationToken cancellationToken);
}
