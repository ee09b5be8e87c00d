// Stands in for the cloud drive's server and its HTTP client (MSConnect), which cannot be had
// here: accounts and their session tokens, each account's folder tree with keys and dates, the
// items' links and whom they let in, uploads of local files, and exchange codes, all kept in
// memory and worked on as the server would; folders listed in pages with cursors (hidden names
// included, as the server lists them), items shared with other accounts, renames and deletes;
// each account's recent and favourite files, listed in pages with the lists' change stamps, and
// downloads of files.
using OfficeSuite.MSConnect.Contracts;
using OfficeSuite.MSConnect.Data;
using OfficeSuite.MSConnect.Exceptions;
using OfficeSuite.MSConnect.FileTransfer;
using QuareFen.MSConnect.Login;

namespace QuareFen.Stubs;

/// <summary>
/// A drive kept in memory. Each account's root folder has the empty key; a folder's name ends
/// with "/"; every item has a link under the drive's address, which lets people in once the item
/// is shared.
/// </summary>
public sealed class InMemoryDrive : IMSConnect, IMSConnectFiles, IHttpFileTransfer
{
    private const string RootKey = "";

    private readonly Dictionary<string, DriveAccount> accounts = new();
    private readonly Dictionary<string, string> exchangeCodes = new();
    private readonly Uri address;
    private readonly TimeProvider timeProvider;

    /// <summary>An empty drive whose links are under <paramref name="address"/> and whose dates come from <paramref name="timeProvider"/>.</summary>
    public InMemoryDrive(Uri address, TimeProvider timeProvider)
    {
        ArgumentNullException.ThrowIfNull(address);
        ArgumentNullException.ThrowIfNull(timeProvider);
        this.address = address;
        this.timeProvider = timeProvider;
    }

    /// <summary>While set, the server cannot be reached: every request fails.</summary>
    public bool Unreachable { get; set; }

    /// <summary>How long an upload takes on the drive's clock; zero, the default, takes none.</summary>
    public TimeSpan UploadTime { get; set; }

    /// <summary>How long listing recent or favourite files takes on the drive's clock; zero, the default, takes none.</summary>
    public TimeSpan ListTime { get; set; }

    /// <inheritdoc />
    public IMSConnectFiles Files => this;

    /// <summary>Opens an account with an empty root folder.</summary>
    public void AddAccount(string account, string name, string alias)
    {
        ArgumentException.ThrowIfNullOrEmpty(account);
        var root = new Item(RootKey, string.Empty, null, true, timeProvider.GetUtcNow(), Link(account, RootKey));
        accounts.Add(account, new DriveAccount(name, alias) { Items = { [RootKey] = root } });
    }

    /// <summary>Starts a session of <paramref name="account"/>: the signed-in user, with a new token.</summary>
    public User SignIn(string account)
    {
        var owner = accounts[account];
        var token = Guid.NewGuid().ToString("N");
        owner.Tokens.Add(token);
        return new User(account, token, owner.Name, owner.Alias);
    }

    /// <summary>Ends every session of <paramref name="account"/>; its tokens are refused from now on.</summary>
    public void RevokeTokens(string account) => accounts[account].Tokens.Clear();

    /// <summary>Creates a folder in a folder of <paramref name="account"/>.</summary>
    public FileId CreateFolder(string account, string folderKey, string name) =>
        Add(accounts[account], account, folderKey, name + "/", null).Id(account);

    /// <summary>Stores a file in a folder of <paramref name="account"/>.</summary>
    public FileId AddFile(string account, string folderKey, string name, byte[] content) =>
        Add(accounts[account], account, folderKey, name, content).Id(account);

    /// <summary>The item of that name in a folder of <paramref name="account"/>, or null.</summary>
    public FileId? Find(string account, string folderKey, string name) =>
        Child(accounts[account], folderKey, name)?.Id(account);

    /// <summary>Shares an item of <paramref name="owner"/> with <paramref name="account"/>, from now on.</summary>
    public void ShareWith(string owner, string key, string account) =>
        accounts[owner].Items[key].SharedWith[account] = timeProvider.GetUtcNow();

    /// <summary>The names of the folders from the root down to the item, and its own; null for a key the account does not have.</summary>
    public IReadOnlyList<string>? PathOf(string account, string key)
    {
        var items = accounts[account].Items;
        if (key == RootKey || !items.ContainsKey(key))
            return null;

        return SelfAndAncestors(items, items[key]).Where(item => item.ParentKey is not null)
            .Select(item => item.Name.TrimEnd('/')).Reverse().ToList();
    }

    /// <summary>Records that <paramref name="account"/> opened <paramref name="file"/> now, in an application of <paramref name="category"/>, as the editors tell the drive.</summary>
    public void RecordOpened(string account, FileId file, string category)
    {
        var owner = accounts[account];
        owner.Recents.RemoveAll(recent => recent.Category == category && recent.Account == file.Account && recent.Key == file.Key);
        owner.Recents.Add(new Recent(category, file.Account, file.Key, timeProvider.GetUtcNow()));
        owner.RecentsStamp++;
    }

    /// <summary>The content of a file.</summary>
    public byte[] ReadFile(FileId file) =>
        accounts[file.Account].Items[file.Key].Content ?? throw new InvalidOperationException("A folder has no content.");

    /// <summary>The account a web exchange code signs in, once; null for a code not given or already used.</summary>
    public string? RedeemExchangeCode(string code) => exchangeCodes.Remove(code, out var account) ? account : null;

    /// <inheritdoc />
    public Task<FileDetailsResult> FileDetails(string account, string token, string fileAccount, string key) => Answer(() =>
    {
        Authorize(account, token);
        var item = accounts.TryGetValue(fileAccount, out var owner) && owner.Items.TryGetValue(key, out var found) ? found : null;

        // Another account's item can be seen only through its link.
        if (item is null || (fileAccount != account && item.Access == ShareAccess.None))
            throw new ResponseException(ResponseErrorCode.FileNotFound);

        return new FileDetailsResult
        {
            Account = fileAccount,
            Key = item.Key,
            Name = item.Name,
            URL = item.Link,
            PublicAccess = ShareAccessFactory.ToMSConnectString(item.Access),
            ShareInformation = item.Access == ShareAccess.None ? null : new ShareInformation(item.Link),
        };
    });

    /// <inheritdoc />
    public Task<string?> SharePubliclyWithAccess(string account, string token, FileId file, ShareAccess access) => Answer(() =>
    {
        var item = OwnItem(Authorize(account, token), account, file);
        item.Access = access;
        return access == ShareAccess.None ? null : item.Link;
    });

    /// <inheritdoc />
    public Task<string> CreateExchangeCode(string account, string token, CancellationToken cancellationToken) => Answer(() =>
    {
        cancellationToken.ThrowIfCancellationRequested();
        Authorize(account, token);
        var code = Guid.NewGuid().ToString("N");
        exchangeCodes.Add(code, account);
        return code;
    });

    /// <inheritdoc />
    public async Task<FileResult> UploadAsync(string path, string folderKey, User user, IProgress<int> progress, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // The upload is an HTTP transfer: a server it cannot reach fails it as an HTTP client does.
        if (Unreachable)
            throw new HttpRequestException("The drive cannot be reached.");
        var owner = Authorize(user.Account, user.Token);
        var content = await File.ReadAllBytesAsync(path, cancellationToken);
        progress.Report(0);

        if (UploadTime > TimeSpan.Zero)
            await Task.Delay(UploadTime, timeProvider, cancellationToken);

        // The transfer is complete only now; a cancel until here leaves the drive as it was.
        cancellationToken.ThrowIfCancellationRequested();
        var item = Add(owner, user.Account, folderKey, Path.GetFileName(path), content);
        progress.Report(100);
        return new FileResult { Account = user.Account, Key = item.Key, Name = item.Name, URL = item.Link };
    }

    /// <inheritdoc />
    public Task ShareInDefaultAliasAsync(FileId file, User user) => Unreachable
        // The share step goes over the upload's HTTP transfer, so it fails as the upload does.
        ? Task.FromException(new HttpRequestException("The drive cannot be reached."))
        : SharePubliclyWithAccess(user.Account, user.Token, file, ShareAccess.WhenAuthenticated);

    /// <inheritdoc />
    public Task<IPager<FileResult>> FilesList(string account, string token, string fileAccount, string key, int pageSize, string? cursor, CancellationToken cancellationToken) => Answer(() =>
    {
        cancellationToken.ThrowIfCancellationRequested();
        Authorize(account, token);
        var owner = accounts.TryGetValue(fileAccount, out var found) ? found : throw new ServerCodeErrorException(ApiErrorCode.FileNotFound);
        var folder = ListedFolder(owner, key);

        // Another account's folder is listed only inside an item shared with the caller.
        if (fileAccount != account && SharedRoot(owner, folder, account) is null)
            throw new ServerCodeErrorException(ApiErrorCode.AccessDenied);

        var children = owner.Items.Values.Where(item => item.ParentKey == folder.Key).OrderBy(item => item.Name, StringComparer.Ordinal);
        return Page<FileResult>(children.Select(item => item.Result(fileAccount)).ToList(), pageSize, cursor);
    });

    /// <inheritdoc />
    public Task<IPager<SharedFileResult>> FilesListSharedWithMe(string account, string token, ListSharedFilesRequest request, CancellationToken cancellationToken) =>
        ListShared(account, token, request, recursive: false, cancellationToken);

    /// <inheritdoc />
    public Task<IPager<SharedFileResult>> FilesListSharedWithMeRecursive(string account, string token, ListSharedFilesRequest request, CancellationToken cancellationToken) =>
        ListShared(account, token, request, recursive: true, cancellationToken);

    /// <inheritdoc />
    public Task Delete(string account, string token, string key, CancellationToken cancellationToken) => Answer(() =>
    {
        cancellationToken.ThrowIfCancellationRequested();
        var owner = Authorize(account, token);
        var item = Own(owner, key);

        // A folder goes with everything in it.
        var gone = new Queue<Item>([item]);
        while (gone.TryDequeue(out var next))
        {
            owner.Items.Remove(next.Key);
            foreach (var child in owner.Items.Values.Where(child => child.ParentKey == next.Key))
                gone.Enqueue(child);
        }

        owner.Items[item.ParentKey!].Modified = timeProvider.GetUtcNow();
        return true;
    });

    /// <inheritdoc />
    public Task Rename(string account, string token, string key, string name, CancellationToken cancellationToken) => Answer(() =>
    {
        cancellationToken.ThrowIfCancellationRequested();
        var owner = Authorize(account, token);
        var item = Own(owner, key);
        if (name.EndsWith('/') != item.IsFolder)
            throw new ServerCodeErrorException(ApiErrorCode.Undefined);
        if (Child(owner, item.ParentKey!, name) is { } other && other != item)
            throw new ServerCodeErrorException(ApiErrorCode.FileAlreadyExists);

        item.Name = name;
        return true;
    });

    /// <inheritdoc />
    public async Task<ChangedListPager<RecentFileResult>> ListRecentsOpt(string account, string token, string category, ListOptions options, long? lastUpdate, CancellationToken cancellationToken)
    {
        if (ListTime > TimeSpan.Zero)
            await Task.Delay(ListTime, timeProvider, cancellationToken);
        return await Answer(() =>
        {
            var caller = Authorize(account, token);
            var recents = caller.Recents.Where(recent => recent.Category == category).OrderByDescending(recent => recent.Date)
                .Select(recent => Visible(account, recent.Account, recent.Key) is { } item
                    ? new RecentFileResult
                    {
                        Date = recent.Date.ToUnixTimeMilliseconds(),
                        Result = Listed(account, recent.Account, item),
                        Owner = new FileOwner(accounts[recent.Account].Name, recent.Account),
                        Favorite = caller.Favorites.Any(favorite => favorite.Account == recent.Account && favorite.Key == recent.Key),
                    }
                    : null);
            return ChangedPage(recents.OfType<RecentFileResult>().ToList(), options, caller.RecentsStamp, lastUpdate);
        });
    }

    /// <inheritdoc />
    public async Task<ChangedListPager<FavoriteFileResult>> ListFavorites(string account, string token, ListOptions options, IReadOnlyList<string> extensions, long? lastUpdate, CancellationToken cancellationToken)
    {
        if (ListTime > TimeSpan.Zero)
            await Task.Delay(ListTime, timeProvider, cancellationToken);
        return await Answer(() =>
        {
            var caller = Authorize(account, token);
            var favorites = caller.Favorites.OrderByDescending(favorite => favorite.Created)
                .Select(favorite => Visible(account, favorite.Account, favorite.Key) is { } item
                    && (extensions.Count == 0 || extensions.Any(extension => item.Name.EndsWith(extension, StringComparison.OrdinalIgnoreCase)))
                    ? new FavoriteFileResult
                    {
                        Created = favorite.Created.ToUnixTimeMilliseconds(),
                        FileResult = Listed(account, favorite.Account, item),
                        Owner = new FileOwner(accounts[favorite.Account].Name, favorite.Account),
                    }
                    : null);
            return ChangedPage(favorites.OfType<FavoriteFileResult>().ToList(), options, caller.FavoritesStamp, lastUpdate);
        });
    }

    /// <inheritdoc />
    public Task MarkFavorite(string account, string token, FileId file, CancellationToken cancellationToken) => Answer(() =>
    {
        var caller = Authorize(account, token);
        if (Visible(account, file.Account, file.Key) is null)
            throw new ServerCodeErrorException(ApiErrorCode.FileNotFound);
        if (!caller.Favorites.Any(favorite => favorite.Account == file.Account && favorite.Key == file.Key))
        {
            caller.Favorites.Add(new Favorite(file.Account, file.Key, timeProvider.GetUtcNow()));
            caller.FavoritesStamp++;
            // A recent file's entry tells whether it is a favourite, so that list changed too.
            caller.RecentsStamp++;
        }

        return true;
    });

    /// <inheritdoc />
    public Task UnmarkFavorite(string account, string token, FileId file, CancellationToken cancellationToken) => Answer(() =>
    {
        var caller = Authorize(account, token);
        caller.Favorites.RemoveAll(favorite => favorite.Account == file.Account && favorite.Key == file.Key);
        caller.FavoritesStamp++;
        caller.RecentsStamp++;
        return true;
    });

    /// <inheritdoc />
    public Task RemoveRecent(string account, string token, FileId file, string category, CancellationToken cancellationToken) => Answer(() =>
    {
        var caller = Authorize(account, token);
        caller.Recents.RemoveAll(recent => recent.Category == category && recent.Account == file.Account && recent.Key == file.Key);
        caller.RecentsStamp++;
        return true;
    });

    /// <inheritdoc />
    public async Task DownloadAsync(FileId file, User? user, string path, CancellationToken cancellationToken)
    {
        var content = await Answer(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Without a session, only a file whose link lets in anyone can be had; one for
            // signed-in people lets in signed-in accounts only.
            if (user is not null)
                Authorize(user.Account, user.Token);
            var item = Visible(user?.Account ?? string.Empty, file.Account, file.Key);
            if (user is null && item?.Access != ShareAccess.AnyoneWithLink)
                item = null;
            return item?.Content ?? throw new ResponseException(ResponseErrorCode.FileNotFound);
        });
        await File.WriteAllBytesAsync(path, content, cancellationToken);
    }

    /// <summary>A file of <paramref name="fileAccount"/> that <paramref name="account"/> may see: its own, one shared with it, or one whose link lets people in; null otherwise.</summary>
    private Item? Visible(string account, string fileAccount, string key)
    {
        if (!accounts.TryGetValue(fileAccount, out var owner) || !owner.Items.TryGetValue(key, out var item) || item.IsFolder)
            return null;
        return fileAccount == account || SharedRoot(owner, item, account) is not null || item.Access != ShareAccess.None ? item : null;
    }

    /// <summary>A file as the recent and favourite lists give it to <paramref name="account"/>.</summary>
    private ListedFileResult Listed(string account, string fileAccount, Item item)
    {
        var items = accounts[fileAccount].Items;
        FolderResult? Folder(string? key) => key is null ? null : new FolderResult(items[key].Name, Folder(items[key].ParentKey));
        return new ListedFileResult
        {
            Account = fileAccount, Key = item.Key, Name = item.Name, URL = item.Link, Modified = item.Modified.ToUnixTimeMilliseconds(),
            Parent = Folder(item.ParentKey),
            PublicAccess = ShareAccessFactory.ToMSConnectString(item.Access),
            IsShared = SelfAndAncestors(items, item).Any(at => at.SharedWith.Count > 0),
            Access = fileAccount == account ? "write" : "read",
        };
    }

    /// <summary>A page of a list whose change stamp is <paramref name="stamp"/>; without items when the caller holds the list as of that stamp.</summary>
    private static ChangedListPager<T> ChangedPage<T>(IReadOnlyList<T> all, ListOptions options, long stamp, long? lastUpdate)
    {
        if (lastUpdate == stamp)
            return new ChangedListPager<T> { Changed = stamp };

        var page = Page(all, options.Size, options.Cursor);
        return new ChangedListPager<T> { Items = page.Items, Cursor = page.Cursor, Changed = stamp };
    }

    private Task<IPager<SharedFileResult>> ListShared(string account, string token, ListSharedFilesRequest request, bool recursive, CancellationToken cancellationToken) => Answer(() =>
    {
        cancellationToken.ThrowIfCancellationRequested();
        Authorize(account, token);
        var shared = new List<SharedFileResult>();
        foreach (var (ownerAccount, owner) in accounts.Where(entry => entry.Key != account))
        {
            foreach (var item in owner.Items.Values)
            {
                // A shared item comes as the root of a share, or, listed recursively, as anything inside one.
                var root = recursive ? SharedRoot(owner, item, account) : item.SharedWith.ContainsKey(account) ? item : null;
                if (root is null || item.IsFolder != (request.DirsOrFiles == DirsOrFiles.Dirs))
                    continue;
                if (request.Filter is { } filter && !filter.Suffixes.Any(suffix => item.Name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)))
                    continue;

                shared.Add(new SharedFileResult
                {
                    Account = ownerAccount, Key = item.Key, Name = item.Name, URL = item.Link, Modified = item.Modified.ToUnixTimeMilliseconds(),
                    SharedWithMeDate = root.SharedWith[account].ToUnixTimeMilliseconds(),
                    Owner = new FileOwner(owner.Name, ownerAccount),
                });
            }
        }

        // Without an order asked for, the newest share comes first.
        var ordered = request.SortOrder is null
            ? shared.OrderByDescending(item => item.SharedWithMeDate).ThenBy(item => item.Name, StringComparer.Ordinal)
            : shared.OrderBy(item => item.Name, StringComparer.Ordinal);
        return Page<SharedFileResult>(ordered.ToList(), request.Options.Size, request.Options.Cursor);
    });

    /// <summary>The item, or the nearest folder above it, that is shared with <paramref name="account"/>; null when none is.</summary>
    private static Item? SharedRoot(DriveAccount owner, Item item, string account) =>
        SelfAndAncestors(owner.Items, item).FirstOrDefault(at => at.SharedWith.ContainsKey(account));

    /// <summary>The item and the folders above it, up to the root.</summary>
    private static IEnumerable<Item> SelfAndAncestors(Dictionary<string, Item> items, Item item)
    {
        for (Item? at = item; at is not null; at = at.ParentKey is { } parent ? items[parent] : null)
            yield return at;
    }

    /// <summary>The folder a listing asks for.</summary>
    private static Item ListedFolder(DriveAccount owner, string key) =>
        owner.Items.TryGetValue(key, out var folder) && folder.IsFolder ? folder : throw new ServerCodeErrorException(ApiErrorCode.FileNotFound);

    /// <summary>An item of the caller's drive other than its root.</summary>
    private static Item Own(DriveAccount owner, string key) =>
        key != RootKey && owner.Items.TryGetValue(key, out var item) ? item : throw new ServerCodeErrorException(ApiErrorCode.FileNotFound);

    /// <summary>The page of <paramref name="all"/> that starts at the cursor, an index; the next page's cursor is null after the last.</summary>
    private static IPager<T> Page<T>(IReadOnlyList<T> all, int size, string? cursor)
    {
        var start = string.IsNullOrEmpty(cursor) ? 0 : int.Parse(cursor);
        var end = Math.Min(start + size, all.Count);
        return new Pager<T>(all.Skip(start).Take(end - start).ToList(), end < all.Count ? end.ToString() : null);
    }

    /// <summary>Runs a request, its failure given back as a failed task, as a server's would be.</summary>
    private Task<T> Answer<T>(Func<T> request)
    {
        try
        {
            if (Unreachable)
                throw new ServerUnavailableException();
            return Task.FromResult(request());
        }
        catch (Exception exception)
        {
            return Task.FromException<T>(exception);
        }
    }

    private DriveAccount Authorize(string account, string token)
    {
        if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(token))
            throw new ServerException(ServerError.NotLogged);
        if (!accounts.TryGetValue(account, out var owner) || !owner.Tokens.Contains(token))
            throw new ServerException(ServerError.Unauthorized);
        return owner;
    }

    private static Item OwnItem(DriveAccount owner, string account, FileId file)
    {
        if (file.Account != account)
            throw new ResponseException(ResponseErrorCode.AccessDenied);
        return owner.Items.TryGetValue(file.Key, out var item) ? item : throw new ResponseException(ResponseErrorCode.FileNotFound);
    }

    private static Item? Child(DriveAccount owner, string folderKey, string name) =>
        owner.Items.Values.FirstOrDefault(item => item.ParentKey == folderKey && item.Name == name);

    private Item Add(DriveAccount owner, string account, string folderKey, string name, byte[]? content)
    {
        if (!owner.Items.TryGetValue(folderKey, out var folder) || !folder.IsFolder)
            throw new ResponseException(ResponseErrorCode.FileNotFound);
        if (Child(owner, folderKey, name) is not null)
            throw new ResponseException(ResponseErrorCode.DrivFileAlreadyExists);

        var now = timeProvider.GetUtcNow();
        var key = Guid.NewGuid().ToString("N");
        var item = new Item(key, name, folderKey, content is null, now, Link(account, key)) { Content = content };
        owner.Items.Add(key, item);
        folder.Modified = now;
        return item;
    }

    private string Link(string account, string key) =>
        new Uri(address, $"s/{Uri.EscapeDataString(account)}/{key}").ToString();

    /// <summary>One page of a listing.</summary>
    private sealed record Pager<T>(IReadOnlyList<T> Items, string? Cursor) : IPager<T>;

    /// <summary>An account: its holder, the alias it shares under, its sessions, its items by key, and its recent and favourite files with their lists' change stamps.</summary>
    private sealed record DriveAccount(string Name, string Alias)
    {
        public HashSet<string> Tokens { get; } = new();

        public Dictionary<string, Item> Items { get; } = new();

        public List<Recent> Recents { get; } = new();

        public List<Favorite> Favorites { get; } = new();

        public long RecentsStamp { get; set; } = 1;

        public long FavoritesStamp { get; set; } = 1;
    }

    /// <summary>A file of <paramref name="Account"/> opened in an application of <paramref name="Category"/>, last at <paramref name="Date"/>.</summary>
    private sealed record Recent(string Category, string Account, string Key, DateTimeOffset Date);

    /// <summary>A file of <paramref name="Account"/> marked as a favourite at <paramref name="Created"/>.</summary>
    private sealed record Favorite(string Account, string Key, DateTimeOffset Created);

    /// <summary>A file or folder; the root folder has no parent.</summary>
    private sealed class Item(string key, string name, string? parentKey, bool isFolder, DateTimeOffset created, string link)
    {
        public string Key { get; } = key;

        public string Name { get; set; } = name;

        public string? ParentKey { get; } = parentKey;

        public bool IsFolder { get; } = isFolder;

        public DateTimeOffset Modified { get; set; } = created;

        public string Link { get; } = link;

        public byte[]? Content { get; set; }

        public ShareAccess Access { get; set; }

        /// <summary>The accounts the item is shared with, and since when.</summary>
        public Dictionary<string, DateTimeOffset> SharedWith { get; } = new();

        public FileResult Result(string account) =>
            new() { Account = account, Key = Key, Name = Name, URL = Link, Modified = Modified.ToUnixTimeMilliseconds() };

        public FileId Id(string account) => new() { Account = account, Key = Key, Name = Name };
    }
}
