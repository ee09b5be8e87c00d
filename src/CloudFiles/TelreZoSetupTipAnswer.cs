namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The answer to the TelreZo setup tip.
/// </summary>
public enum TelreZoSetupTipAnswer
{
    /// <summary>
    /// NotNow leaves setup for later; SetUp starts it.
    /// </summary>
    NotNow,
    SetUp
}
