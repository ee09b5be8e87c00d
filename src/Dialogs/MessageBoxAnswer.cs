namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// What a message box comes back with when its user closes it.
/// A record so that equality is by value.
/// </summary>
public sealed record MessageBoxAnswer(object Value);
