// Stands in for the platform's share sheet and mail client: each link it is handed becomes a
// message file in an outbox folder, and each file a message with the file as its attachment.
using QuareFen.Windows;

namespace QuareFen.Stubs;

/// <summary>
/// Writes each shared link, with its title as the subject, into a new file in <paramref name="outbox"/>;
/// a shared file's message names its attachment, a copy of the file in the folder of the message's name.
/// </summary>
public sealed class OutboxShareService(string outbox) : IDataShareService
{
    /// <summary>The folder the messages are written in.</summary>
    public string Folder { get; } = outbox;

    /// <inheritdoc />
    public Task ShareUriAsync(Uri uri, string title)
    {
        ArgumentNullException.ThrowIfNull(uri);
        Directory.CreateDirectory(Folder);
        var message = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".txt");
        return File.WriteAllTextAsync(message, $"Subject: {title}{Environment.NewLine}{Environment.NewLine}{uri}{Environment.NewLine}");
    }

    /// <inheritdoc />
    public Task ShareFileAsync(string path, string title)
    {
        ArgumentException.ThrowIfNullOrEmpty(path);
        var id = Guid.NewGuid().ToString("N");
        var attachments = Directory.CreateDirectory(Path.Combine(Folder, id)).FullName;
        File.Copy(path, Path.Combine(attachments, Path.GetFileName(path)));
        return File.WriteAllTextAsync(Path.Combine(Folder, id + ".txt"), $"Subject: {title}{Environment.NewLine}Attachment: {Path.GetFileName(path)}{Environment.NewLine}");
    }
}
