namespace QuareFen.Configuration;

/// <summary>
/// How the application was started for automated testing.
/// </summary>
public interface ITestConfiguration
{
    /// <summary>What the automation test mode lets run.</summary>
    AutomationTestMode AutomationTestMode { get; }

    /// <summary>Whether the test controls, such as an issue report's simulation switches, are offered.</summary>
    bool OffersTestControls { get; }
}
