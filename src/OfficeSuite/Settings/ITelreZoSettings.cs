namespace OfficeSuite.Settings;

/// <summary>
/// What the TelreZo cards remember between runs.
/// </summary>
public interface ITelreZoSettings
{
    /// <summary>When the card offering to download the TelreZo app was last closed (UTC).</summary>
    DateTime DownloadDriveCardClosedDateTime { get; set; }

    /// <summary>When the card offering to set the TelreZo app up was last closed (UTC).</summary>
    DateTime DriveCardClosedDateTime { get; set; }

    /// <summary>Whether the user answered the setup tip with "not now".</summary>
    bool SetupDriveNotNowSelected { get; set; }
}
