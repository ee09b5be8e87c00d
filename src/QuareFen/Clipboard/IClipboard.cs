namespace QuareFen.Clipboard;

/// <summary>
/// The system clipboard, which other programs share.
/// </summary>
public interface IClipboard
{
    /// <summary>Puts <paramref name="content"/> on the clipboard and tells whether it took it.</summary>
    Task<ClipboardOutcome> WriteAsync(ClipboardContent content);
}
