namespace QuareFen.Presentation.Dialogs;

/// <summary>The answer to a yes-or-no question.</summary>
public enum YesNo
{
    Yes,
    No,
}

/// <summary>The answer to a question that can also be cancelled.</summary>
public enum YesNoCancel
{
    Yes,
    No,
    Cancel,
}

/// <summary>The answer to an action that can be confirmed or cancelled.</summary>
public enum OkCancel
{
    Ok,
    Cancel,
}
