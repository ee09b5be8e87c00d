namespace QuareFen.Modules;

/// <summary>
/// The products installed apart from the office suite.
/// </summary>
public enum Modules
{
    /// <summary>The TelreZo sync app.</summary>
    TelreZo,
}
