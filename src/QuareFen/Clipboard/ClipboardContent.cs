namespace QuareFen.Clipboard;

/// <summary>
/// What is put on the clipboard.
/// </summary>
public sealed record ClipboardContent
{
    private ClipboardContent(string text)
    {
        Text = text;
    }

    /// <summary>The text to put on the clipboard.</summary>
    public string Text { get; }

    /// <summary>Content that is <paramref name="text"/>.</summary>
    public static ClipboardContent ForText(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        return new ClipboardContent(text);
    }
}
