namespace MiraLor.Cloud;

/// <summary>
/// What the TelreZo app answered: <see cref="Response"/> when <see cref="IsSuccess"/>.
/// </summary>
/// <param name="Response">What it found; null when it found nothing.</param>
public sealed record TelreZoResult<T>(T? Response)
    where T : class
{
    /// <summary>Whether the app found what was asked.</summary>
    public bool IsSuccess => Response is not null;
}

/// <summary>
/// The account the TelreZo app syncs and the folder it syncs it to.
/// </summary>
/// <param name="Account">The synced account.</param>
/// <param name="SyncRoot">The folder on this device that holds the account's drive.</param>
public sealed record TelreZoProfile(string Account, string SyncRoot);

/// <summary>
/// A drive file and its copy on disk.
/// </summary>
/// <param name="Key">The file's key in the account's drive.</param>
/// <param name="Path">The full path of the copy on disk.</param>
public sealed record SyncedFile(string Key, string Path);
