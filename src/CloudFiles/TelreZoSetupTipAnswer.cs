namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The answer to the TelreZo setup tip.
/// </summary>
/// <remarks>
/// NotNow leaves setup for later; SetUp starts it.
/// </remarks>
public enum TelreZoSetupTipAnswer
{
    NotNow,
    SetUp
}
