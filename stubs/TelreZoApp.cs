// Stands in for the TelreZo sync app, which is not rebuilt here: whether it is installed and was
// started, the account it syncs and the folder it syncs it to, and the lookups between a file
// under that folder and the in-memory drive's key for it. It copies no files itself.
using MiraLor.Cloud;

namespace QuareFen.Stubs;

/// <summary>
/// The TelreZo app over the in-memory drive: a file at "Docs/Plan.docx" under the sync root is the
/// drive's "Plan.docx" in the folder "Docs/" of the synced account's root.
/// </summary>
public sealed class TelreZoApp : ITelreZoIntegration
{
    private readonly InMemoryDrive drive;

    /// <summary>The app, not installed yet, over <paramref name="drive"/>.</summary>
    public TelreZoApp(InMemoryDrive drive)
    {
        ArgumentNullException.ThrowIfNull(drive);
        this.drive = drive;
    }

    /// <summary>Whether the app is installed.</summary>
    public bool IsInstalled { get; set; }

    /// <summary>Whether the app was started.</summary>
    public bool IsRunning { get; private set; }

    /// <summary>The account the app syncs and its folder; null while it syncs none.</summary>
    public TelreZoProfile? Profile { get; set; }

    /// <inheritdoc />
    public bool IsTelreZoInstalled() => IsInstalled;

    /// <inheritdoc />
    public Task StartTelreZo()
    {
        if (!IsInstalled)
            return Task.FromException(new InvalidOperationException("The TelreZo app is not installed."));

        IsRunning = true;
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task<TelreZoResult<TelreZoProfile>> TryGetTelreZoProfile(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Answer(IsInstalled ? Profile : null);
    }

    /// <inheritdoc />
    public Task<TelreZoResult<SyncedFile>> TryGetSyncedFileByPath(string account, string path, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var relative = SyncRootOf(account) is { } root ? Path.GetRelativePath(root, path) : "..";
        if (relative == "." || relative.StartsWith("..") || Path.IsPathRooted(relative))
            return Answer<SyncedFile>(null);

        // Each folder on the way is found by its name with the drive's closing "/".
        var names = relative.Split(Path.DirectorySeparatorChar);
        var key = string.Empty;
        for (var index = 0; index < names.Length; index++)
        {
            var isFile = index == names.Length - 1 && !Directory.Exists(path);
            if (drive.Find(account, key, isFile ? names[index] : names[index] + "/") is not { } found)
                return Answer<SyncedFile>(null);
            key = found.Key;
        }

        return Answer(new SyncedFile(key, path));
    }

    /// <inheritdoc />
    public Task<TelreZoResult<SyncedFile>> TryGetSyncedFileByKey(string account, string key, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (SyncRootOf(account) is not { } root || drive.PathOf(account, key) is not { } names)
            return Answer<SyncedFile>(null);

        var path = Path.Combine([root, .. names]);
        return Answer(File.Exists(path) || Directory.Exists(path) ? new SyncedFile(key, path) : null);
    }

    private string? SyncRootOf(string account) =>
        IsInstalled && Profile is { } profile && profile.Account == account ? profile.SyncRoot : null;

    private static Task<TelreZoResult<T>> Answer<T>(T? found) where T : class =>
        Task.FromResult(new TelreZoResult<T>(found));
}
