// Stands in for the system clipboard: it keeps the text last put on it.
using QuareFen.Clipboard;

namespace QuareFen.Stubs;

/// <summary>
/// A clipboard that always takes what it is given and keeps it.
/// </summary>
public sealed class MemoryClipboard : IClipboard
{
    /// <summary>The text on the clipboard; null before anything was put on it.</summary>
    public string? Text { get; private set; }

    /// <inheritdoc />
    public Task<ClipboardOutcome> WriteAsync(ClipboardContent content)
    {
        ArgumentNullException.ThrowIfNull(content);
        Text = content.Text;
        return Task.FromResult(ClipboardOutcome.Ok);
    }
}
