using System;

namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// The caption on one of a message box's buttons: either a standard caption
/// or a text of that one box's own.
/// </summary>
public readonly record struct MessageBoxLabel
{
    /// <summary>
    /// Only Standard and Custom call this, so a label has a kind or a text but never both; only
    /// default gives neither.
    /// </summary>
    private MessageBoxLabel(StandardLabel? kind, string? text)
    {
        Kind = kind;
        Text = text;
    }

    /// <summary>
    /// Which of the standard captions it is, or <see langword="null"/> for
    /// a custom one, in which case <see cref="Text"/> is its text.
    /// </summary>
    public StandardLabel? Kind { get; }

    /// <summary>
    /// The text itself, when <see cref="Kind"/> is <see langword="null"/>.
    /// </summary>
    public string? Text { get; }

    /// <summary>
    /// <see langword="true"/> when neither <see cref="Kind"/> nor <see cref="Text"/>
    /// is set, as for a <c>default</c> label.
    /// </summary>
    public bool IsEmpty => (Kind is null) && (Text is null);

    /// <summary>
    /// A standard caption.
    /// </summary>
    public static MessageBoxLabel Standard(StandardLabel word) => new(kind: word, text: null);

    /// <summary>
    /// A caption that is not one of the standard ones.
    /// </summary>
    /// <exception cref="ArgumentException">
    /// <paramref name="text"/> is <c>null</c>, empty, or only of white-space.
    /// </exception>
    public static MessageBoxLabel Custom(string text)
    {
        // A custom caption has to carry visible text; that keeps it distinct from an empty label,
        // which ThrowIfUnanswerable refuses.
        ArgumentException.ThrowIfNullOrWhiteSpace(text);
        return new(kind: null, text: text);
    }
}
