namespace QuareFen.Configuration.LocalStorageSettings;

/// <summary>
/// Keeps the settings the application's parts share.
/// </summary>
public interface ISharedSettingsRepository
{
    /// <summary>The settings as kept now, seen through <typeparamref name="T"/>, one of the interfaces <see cref="SharedSettings"/> implements.</summary>
    T Read<T>() where T : class;

    /// <summary>Changes the kept settings by <paramref name="change"/> and keeps them.</summary>
    void Write(Action<SharedSettings> change);
}
