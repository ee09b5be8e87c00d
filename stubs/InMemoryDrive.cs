// Stands in for the cloud drive's server and its HTTP client (MSConnect), which cannot be had
// here: accounts and their session tokens, each account's folder tree with keys and dates, the
// items' links and whom they let in, uploads of local files, and exchange codes, all kept in
// memory and worked on as the server would.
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
public sealed class InMemoryDrive : IMSConnect, IHttpFileTransfer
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

    /// <summary>How long an upload takes on the drive's clock; zero, the default, takes none.</summary>
    public TimeSpan UploadTime { get; set; }

    /// <summary>Opens an account with an empty root folder.</summary>
    public void AddAccount(string account, string name, string alias)
    {
        ArgumentException.ThrowIfNullOrEmpty(account);
        var now = timeProvider.GetUtcNow();
        var root = new Item(RootKey, string.Empty, null, true, now, Link(account, RootKey));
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
    public Task ShareInDefaultAliasAsync(FileId file, User user) => Answer(() =>
    {
        var owner = Authorize(user.Account, user.Token);
        var item = OwnItem(owner, user.Account, file);
        item.Access = ShareAccess.WhenAuthenticated;
        item.SharedAlias = owner.Alias;
        return true;
    });

    /// <summary>Runs a request, its failure given back as a failed task, as a server's would be.</summary>
    private static Task<T> Answer<T>(Func<T> request)
    {
        try
        {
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

    /// <summary>An account: its holder, the alias it shares under, its sessions and its items by key.</summary>
    private sealed record DriveAccount(string Name, string Alias)
    {
        public HashSet<string> Tokens { get; } = new();

        public Dictionary<string, Item> Items { get; } = new();
    }

    /// <summary>A file or folder; the root folder has no parent.</summary>
    private sealed class Item(string key, string name, string? parentKey, bool isFolder, DateTimeOffset created, string link)
    {
        public string Key { get; } = key;

        public string Name { get; set; } = name;

        public string? ParentKey { get; set; } = parentKey;

        public bool IsFolder { get; } = isFolder;

        public DateTimeOffset Created { get; } = created;

        public DateTimeOffset Modified { get; set; } = created;

        public string Link { get; } = link;

        public byte[]? Content { get; set; }

        public ShareAccess Access { get; set; }

        /// <summary>The alias the owner shared the item under.</summary>
        public string? SharedAlias { get; set; }

        public FileId Id(string account) => new() { Account = account, Key = Key, Name = Name };
    }
}
