using System;
using System.Collections.Generic;

namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Everything a <see cref="MessageBoxViewModel"/> needs in order to be shown:
/// the text, the buttons, and what answer to give if the box is dismissed.
/// A record so that two contents can be compared by value.
/// </summary>
/// <remarks>
/// The answers here are the buttons' own, held as <see cref="object"/>; the
/// question that asked casts them back to the type it wants.
/// </remarks>
public sealed record MessageBoxContent(
    string Title,
    string Message,
    MessageBoxSeverity Severity,
    IReadOnlyList<MessageBoxButton<object?>> Buttons,
    object? Dismissed,
    int DefaultButtonIndex,
    string? AutomationId = null)
{
    // The most buttons a message box can show.
    private const int MostButtons = 3;

    /// <summary>
    /// Builds the content from a typed wording, boxing each button's result.
    /// </summary>
    public static MessageBoxContent Of<TResult>(MessageBoxText<TResult> text)
    {
        // Throws ArgumentNullException for a null wording, before any of its buttons are read.
        ArgumentNullException.ThrowIfNull(text);

        // C# has no covariance over a list, and the buttons have to be swapped
        // between TResult and object before the box can hold them.
        var buttons = new List<MessageBoxButton<object?>>(text.Buttons.Count);
        foreach (var button in text.Buttons)
        {
            // The result is boxed here; a value-type TResult becomes an object, and the question
            // casts it back after the box closes.
            buttons.Add(new MessageBoxButton<object?>(button.Label, button.Result));
        }

        // Nothing is checked here; ThrowIfUnanswerable runs separately, so a content built by Of
        // can still hold no buttons or a bad default.
        return new MessageBoxContent(
            text.Title,
            text.Message,
            text.Severity,
            buttons,
            text.Dismissed,
            text.DefaultButtonIndex,
            text.AutomationId);
    }

    /// <summary>
    /// Builds the content of a notice: a single button with no answer, which is
    /// also the default, and no dismissed answer.
    /// </summary>
    public static MessageBoxContent Of(MessageBoxText text)
    {
        ArgumentNullException.ThrowIfNull(text);
        return new MessageBoxContent(
            text.Title,
            text.Message,
            text.Severity,
            [new MessageBoxButton<object?>(text.Label, null)],
            Dismissed: null,
            DefaultButtonIndex: 0,
            AutomationId: null);
    }

    /// <summary>
    /// Refuses a box that cannot be answered: one with no buttons or too many,
    /// a button without a label, or a default button that is not among them.
    /// </summary>
    internal void ThrowIfUnanswerable(Type requestType, Type wordingType)
    {
        // One to three buttons pass; zero or four and more are refused, since a box without
        // buttons can only be closed and a fourth has no room.
        if (Buttons.Count > MostButtons || Buttons.Count == 0)
        {
            throw new InvalidOperationException($"{requestType.Name} would be shown with {Buttons.Count} buttons. The " +
                $"wording {wordingType.Name} gives it has to name one to {MostButtons}: a " +
                $"box with none can only be answered by closing its window, and a fourth has nowhere to be drawn.");
        }

        foreach (var button in Buttons)
        {
            // A default label has neither a kind nor a text, so it would draw a blank button.
            if (button.Label.IsEmpty)
            {
                throw new InvalidOperationException($"{requestType.Name} has a button with nothing written on it. The " +
                    $"wording {wordingType.Name} gives it has to give every button a label.");
            }
        }

        // -1 is allowed and means no default button; any other index must fall within the buttons,
        // so with two buttons only -1, 0 and 1 pass.
        if (DefaultButtonIndex < -1 || DefaultButtonIndex >= Buttons.Count)
        {
            throw new InvalidOperationException($"{requestType.Name} names button {DefaultButtonIndex} as its default, " +
                $"and the wording {wordingType.Name} gives it has {Buttons.Count}.");
        }
    }
}
