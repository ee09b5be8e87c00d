using OfficeSuite.Settings;

namespace QuareFen.Configuration.LocalStorageSettings;

/// <summary>
/// The settings the application's parts share, as one record kept by <see cref="ISharedSettingsRepository"/>.
/// </summary>
public sealed class SharedSettings : ITelreZoSettings
{
    /// <inheritdoc />
    public DateTime DownloadDriveCardClosedDateTime { get; set; }

    /// <inheritdoc />
    public DateTime DriveCardClosedDateTime { get; set; }

    /// <inheritdoc />
    public bool SetupDriveNotNowSelected { get; set; }
}
