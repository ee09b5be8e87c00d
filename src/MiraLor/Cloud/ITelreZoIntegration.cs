namespace MiraLor.Cloud;

/// <summary>
/// The TelreZo sync app, which keeps an account's drive in a folder on this device.
/// </summary>
public interface ITelreZoIntegration
{
    /// <summary>Whether the app is installed.</summary>
    bool IsTelreZoInstalled();

    /// <summary>Starts the app, or brings it forward when it runs; it asks to be set up when it syncs no account.</summary>
    Task StartTelreZo();

    /// <summary>Asks the app which account it syncs, and where; unsuccessful when it syncs none or cannot be asked.</summary>
    Task<TelreZoResult<TelreZoProfile>> TryGetTelreZoProfile(CancellationToken cancellationToken);

    /// <summary>Finds the drive file the app synced to <paramref name="path"/> for <paramref name="account"/>.</summary>
    Task<TelreZoResult<SyncedFile>> TryGetSyncedFileByPath(string account, string path, CancellationToken cancellationToken);

    /// <summary>Finds the copy on disk of the drive file <paramref name="key"/> of <paramref name="account"/>.</summary>
    Task<TelreZoResult<SyncedFile>> TryGetSyncedFileByKey(string account, string key, CancellationToken cancellationToken);
}
