using System.Text.Json;

namespace QuareFen.Configuration.LocalStorageSettings;

/// <summary>
/// Keeps the shared settings as JSON in one file; a missing file reads as the defaults.
/// </summary>
public sealed class SharedSettingsRepository : ISharedSettingsRepository
{
    private readonly object gate = new();
    private readonly string filePath;

    /// <summary>Keeps the settings in <paramref name="filePath"/>, creating its folder when written.</summary>
    public SharedSettingsRepository(string filePath)
    {
        ArgumentException.ThrowIfNullOrEmpty(filePath);
        this.filePath = filePath;
    }

    /// <inheritdoc />
    public T Read<T>() where T : class
    {
        lock (gate)
        {
            return Load() as T
                ?? throw new InvalidOperationException($"The shared settings are no {typeof(T).Name}.");
        }
    }

    /// <inheritdoc />
    public void Write(Action<SharedSettings> change)
    {
        ArgumentNullException.ThrowIfNull(change);
        lock (gate)
        {
            var settings = Load();
            change(settings);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath))!);
            File.WriteAllText(filePath, JsonSerializer.Serialize(settings));
        }
    }

    private SharedSettings Load() =>
        File.Exists(filePath) ? JsonSerializer.Deserialize<SharedSettings>(File.ReadAllText(filePath)) ?? new() : new();
}
