// Stands in for the platform's share sheet and mail client: each link it is handed becomes a
// message file in an outbox folder.
using QuareFen.Windows;

namespace QuareFen.Stubs;

/// <summary>
/// Writes each shared link, with its title as the subject, into a new file in <paramref name="outbox"/>.
/// </summary>
public sealed class OutboxShareService(string outbox) : IDataShareService
{
    /// <summary>The folder the messages are written in.</summary>
    public string Outbox { get; } = outbox;

    /// <inheritdoc />
    public Task ShareUriAsync(Uri uri, string title)
    {
        ArgumentNullException.ThrowIfNull(uri);
        Directory.CreateDirectory(Outbox);
        var message = Path.Combine(Outbox, Guid.NewGuid().ToString("N") + ".txt");
        return File.WriteAllTextAsync(message, $"Subject: {title}{Environment.NewLine}{Environment.NewLine}{uri}{Environment.NewLine}");
    }
}
