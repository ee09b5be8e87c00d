using MiraLor.RecentFiles.RecentFileStorages.CloudStorage;
using OfficeSuite.MSConnect.Contracts;
using OfficeSuite.MSConnect.Data;
using QuareFen.MSConnect.Login;
using QuareFen.RecentFiles.DataFilters;
using QuareFen.RecentFiles.JsonSerialization;

namespace QuareFen.RecentFiles;

/// <summary>
/// One account's recent files: what the store keeps for it, synced with the drive's favourite
/// and recent lists. Changes to the drive's lists go to the drive first, then to the store.
/// </summary>
public sealed class RecentFilesService
{
    private const int FavoritesPageSize = 5;
    private const int RecentsPageSize = 20;
    private readonly RecentFilesStore store;
    private readonly IMSConnect api;
    private readonly IRecentFileFilter filter;
    private EventHandler? changed;

    /// <summary>The recent files of <paramref name="user"/>, kept in <paramref name="store"/> and synced with <paramref name="api"/>.</summary>
    public RecentFilesService(User user, RecentFilesStore store, IMSConnect api, IRecentFileFilter filter)
    {
        ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(store);
        ArgumentNullException.ThrowIfNull(api);
        ArgumentNullException.ThrowIfNull(filter);
        // The session's user changes in place; the service keeps the session it was made for.
        User = new User(user.Account, user.Token, user.Name, user.CurrentAlias);
        this.store = store;
        this.api = api;
        this.filter = filter;
    }

    /// <summary>The user the service was made for.</summary>
    public User User { get; }

    /// <summary>Raised when another writer changed what the store keeps for the account.</summary>
    public event EventHandler? Changed
    {
        add
        {
            if (changed is null)
                store.Changed += OnStoreChanged;
            changed += value;
        }
        remove
        {
            changed -= value;
            if (changed is null)
                store.Changed -= OnStoreChanged;
        }
    }

    /// <summary>What the store keeps for the account.</summary>
    public RecentFilesData GetAllRecentFiles() => store.Read(User.Account);

    /// <summary>
    /// Asks the drive for the first pages of its favourite and recent lists, where they changed
    /// since the stamps given, and keeps those that did; true when the store changed.
    /// </summary>
    public async Task<bool> SyncData(long? favoritesChanged, long? recentsChanged, CancellationToken cancellationToken)
    {
        var favorites = await api.Files.ListFavorites(User.Account, User.Token, new ListOptions { Size = FavoritesPageSize },
            filter.FileOpenExtensions, favoritesChanged, cancellationToken).ConfigureAwait(false);
        var recents = await api.Files.ListRecentsOpt(User.Account, User.Token, filter.Category, new ListOptions { Size = RecentsPageSize },
            recentsChanged, cancellationToken).ConfigureAwait(false);
        if (favorites.Items is null && recents.Items is null)
            return false;

        Edit(data =>
        {
            if (favorites.Items is { } favoriteFiles)
            {
                data.CloudFavoriteFiles = new CloudFavoriteFiles
                {
                    Files = favoriteFiles.Select(file => new CloudFavoriteFile
                    {
                        Created = file.Created,
                        OwnerName = file.Owner?.Name ?? string.Empty,
                        File = RecentFileResultConverters.ToCloudFile(file.FileResult),
                    }).ToList(),
                    Cursor = favorites.Cursor,
                    Changed = favorites.Changed,
                };
            }

            if (recents.Items is { } recentFiles)
            {
                data.CloudRecentFiles = new CloudRecentFiles
                {
                    Files = recentFiles.Select(file => new CloudRecentFile
                    {
                        Date = file.Date,
                        OwnerName = file.Owner?.Name ?? string.Empty,
                        File = RecentFileResultConverters.ToCloudFile(file.Result),
                        Favorite = file.Favorite,
                    }).ToList(),
                    Cursor = recents.Cursor,
                    Changed = recents.Changed,
                };
            }
        });
        return true;
    }

    /// <summary>Pins the local file; <see cref="InvalidOperationException"/> when the store no longer has it.</summary>
    public void PinRecentFile(string path) => Edit(data => LocalFile(data, path).IsFavorite = true);

    /// <summary>Unpins the local file; <see cref="InvalidOperationException"/> when the store no longer has it.</summary>
    public void UnpinRecentFile(string path) => Edit(data => LocalFile(data, path).IsFavorite = false);

    /// <summary>Forgets the local file.</summary>
    public void RemoveRecentFile(string path) => Edit(data => data.LocalRecentFiles.Files.RemoveAll(file => file.FilePath == path));

    /// <summary>Pins the shared link; <see cref="InvalidOperationException"/> when the store no longer has it.</summary>
    public void PinRecentFile(string account, string key) => Edit(data => SharedLink(data, account, key).IsFavorite = true);

    /// <summary>Unpins the shared link; <see cref="InvalidOperationException"/> when the store no longer has it.</summary>
    public void UnpinRecentFile(string account, string key) => Edit(data => SharedLink(data, account, key).IsFavorite = false);

    /// <summary>Forgets the shared link.</summary>
    public void RemoveRecentFile(string account, string key) =>
        Edit(data => data.LocalRecentFiles.SharedFiles.RemoveAll(link => link.Account == account && link.FileKey == key));

    /// <summary>Marks the file as a favourite on the drive, then keeps it first among the favourites and flags its recent entry.</summary>
    public async Task MarkAsFavorite(CloudFavoriteFile file, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(file);
        await api.Files.MarkFavorite(User.Account, User.Token, IdOf(file.File), cancellationToken).ConfigureAwait(false);
        Edit(data =>
        {
            data.CloudFavoriteFiles.Files.RemoveAll(favorite => IsSame(favorite.File, file.File));
            data.CloudFavoriteFiles.Files.Insert(0, file);
            FlagRecent(data, file.File, true);
        });
    }

    /// <summary>Takes the file off the drive's favourites, then off the kept ones, and unflags its recent entry.</summary>
    public async Task UnmarkAsFavorite(CloudFile file, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(file);
        await api.Files.UnmarkFavorite(User.Account, User.Token, IdOf(file), cancellationToken).ConfigureAwait(false);
        Edit(data =>
        {
            data.CloudFavoriteFiles.Files.RemoveAll(favorite => IsSame(favorite.File, file));
            FlagRecent(data, file, false);
        });
    }

    /// <summary>Takes the file off the drive's recent files of <paramref name="category"/>, then off the kept ones.</summary>
    public async Task RemoveRecent(FileId fileId, string category, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(fileId);
        await api.Files.RemoveRecent(User.Account, User.Token, fileId, category, cancellationToken).ConfigureAwait(false);
        Edit(data => data.CloudRecentFiles.Files.RemoveAll(recent => recent.File.Account == fileId.Account && recent.File.Key == fileId.Key));
    }

    private void Edit(Action<RecentFilesData> change) => store.Update(User.Account, this, change);

    // The service's own writes are told to its caller by their results, not by Changed.
    private void OnStoreChanged(object? sender, string account)
    {
        if (sender != this && account == User.Account)
            changed?.Invoke(this, EventArgs.Empty);
    }

    private static LocalRecentFile LocalFile(RecentFilesData data, string path) =>
        data.LocalRecentFiles.Files.Find(file => file.FilePath == path)
            ?? throw new InvalidOperationException($"'{path}' is no longer among the recent files.");

    private static LocalSharedFile SharedLink(RecentFilesData data, string account, string key) =>
        data.LocalRecentFiles.SharedFiles.Find(link => link.Account == account && link.FileKey == key)
            ?? throw new InvalidOperationException($"The shared link '{key}' of '{account}' is no longer among the recent files.");

    private static void FlagRecent(RecentFilesData data, CloudFile file, bool favorite)
    {
        foreach (var recent in data.CloudRecentFiles.Files.Where(recent => IsSame(recent.File, file)))
            recent.Favorite = favorite;
    }

    private static bool IsSame(CloudFile file, CloudFile other) => file.Account == other.Account && file.Key == other.Key;

    private static FileId IdOf(CloudFile file) => new() { Account = file.Account, Key = file.Key, Name = file.Name };
}
