using System.Text.Json;
using QuareFen.RecentFiles.JsonSerialization;

namespace QuareFen.RecentFiles;

/// <summary>
/// The recent files kept in a folder, one JSON file per account (the signed-out user's under the
/// empty account), each read and written whole; every write is announced with its account.
/// </summary>
public sealed class RecentFilesStore
{
    private readonly object gate = new();
    private readonly string folder;

    /// <summary>Keeps the files in <paramref name="folder"/>.</summary>
    public RecentFilesStore(string folder)
    {
        ArgumentException.ThrowIfNullOrEmpty(folder);
        this.folder = folder;
    }

    /// <summary>Raised after a write with the account whose file changed; the sender is the writer.</summary>
    public event EventHandler<string>? Changed;

    /// <summary>What the store holds for <paramref name="account"/>; empty when nothing yet.</summary>
    public RecentFilesData Read(string account)
    {
        ArgumentNullException.ThrowIfNull(account);
        lock (gate)
        {
            var path = PathOf(account);
            return File.Exists(path) ? JsonSerializer.Deserialize<RecentFilesData>(File.ReadAllText(path)) ?? new() : new();
        }
    }

    /// <summary>Edits what the store holds for <paramref name="account"/> and writes it; nothing is written when <paramref name="change"/> throws.</summary>
    /// <param name="account">The account whose file is changed.</param>
    /// <param name="writer">Who changes it; the sender of <see cref="Changed"/>.</param>
    /// <param name="change">The edit.</param>
    public void Update(string account, object writer, Action<RecentFilesData> change)
    {
        ArgumentNullException.ThrowIfNull(writer);
        ArgumentNullException.ThrowIfNull(change);
        lock (gate)
        {
            var data = Read(account);
            change(data);
            Directory.CreateDirectory(folder);
            File.WriteAllText(PathOf(account), JsonSerializer.Serialize(data));
        }

        Changed?.Invoke(writer, account);
    }

    /// <summary>Records that the local file at <paramref name="path"/> was opened at <paramref name="accessDateUtc"/>.</summary>
    public void RecordLocalFile(string account, string path, DateTime accessDateUtc)
    {
        ArgumentException.ThrowIfNullOrEmpty(path);
        Update(account, this, data =>
        {
            var files = data.LocalRecentFiles.Files;
            var file = files.Find(file => file.FilePath == path);
            if (file is null)
                files.Add(file = new LocalRecentFile { FilePath = path });
            file.AccessDateUtc = accessDateUtc;
        });
    }

    /// <summary>Records that a drive file was opened through its shared link at <paramref name="accessDateUtc"/>; a pin it had stays.</summary>
    public void RecordSharedLink(string account, string fileAccount, string fileKey, string name, string ownerName, string access, DateTime accessDateUtc)
    {
        Update(account, this, data =>
        {
            var links = data.LocalRecentFiles.SharedFiles;
            var link = links.Find(link => link.Account == fileAccount && link.FileKey == fileKey);
            if (link is null)
                links.Add(link = new LocalSharedFile { Account = fileAccount, FileKey = fileKey });
            (link.FileName, link.OwnerName, link.Access, link.AccessDateUtc) = (name, ownerName, access, accessDateUtc);
        });
    }

    // Escaped, so that any account name makes one file name of its own.
    private string PathOf(string account) => Path.Combine(folder, "recent-" + Uri.EscapeDataString(account) + ".json");
}
