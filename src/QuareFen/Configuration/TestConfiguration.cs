namespace QuareFen.Configuration;

/// <summary>
/// The test configuration the application was started with.
/// </summary>
/// <param name="AutomationTestMode">What the automation test mode lets run.</param>
/// <param name="OffersTestControls">Whether the test controls are offered.</param>
public sealed record TestConfiguration(AutomationTestMode AutomationTestMode, bool OffersTestControls = false) : ITestConfiguration
{
    /// <summary>An ordinary run, not under automation.</summary>
    public static TestConfiguration Off { get; } = new(AutomationTestMode.Off);
}
