namespace QuareFen.Configuration;

/// <summary>
/// What an automation test run lets the application do on its own.
/// </summary>
/// <param name="PostLoadActionsEnabled">Whether the actions after loading, such as the startup prompts, run.</param>
/// <param name="DialogsEnabled">Whether dialogs may open on their own.</param>
public sealed record AutomationTestMode(bool PostLoadActionsEnabled, bool DialogsEnabled)
{
    /// <summary>An ordinary run, not under automation: everything runs.</summary>
    public static AutomationTestMode Off { get; } = new(true, true);
}
