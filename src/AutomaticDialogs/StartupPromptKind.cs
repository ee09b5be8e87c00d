namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// How a startup prompt ranks against the others.
/// </summary>
public enum StartupPromptKind
{
    /// <summary>No rank: neither ends the selection nor takes the engagement slot.</summary>
    None,

    /// <summary>Always shown when due, even beside a mandatory prompt.</summary>
    Critical,

    /// <summary>A required prompt that owns the occasion next to the critical ones.</summary>
    Mandatory,

    /// <summary>An optional prompt; at most one is shown.</summary>
    Engagement,
}
