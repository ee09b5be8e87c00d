namespace QuareFen.Clipboard;

/// <summary>
/// How a write to the clipboard went.
/// </summary>
public enum ClipboardOutcome
{
    /// <summary>The clipboard holds the content.</summary>
    Ok,

    /// <summary>Another program held the clipboard; a later write may succeed.</summary>
    Busy,
}
