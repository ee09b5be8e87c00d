namespace QuareFen.Configuration;

/// <summary>
/// The test configuration the application was started with.
/// </summary>
/// <param name="AutomationTestMode">What the automation test mode lets run.</param>
public sealed record TestConfiguration(AutomationTestMode AutomationTestMode) : ITestConfiguration
{
    /// <summary>An ordinary run, not under automation.</summary>
    public static TestConfiguration Off { get; } = new(AutomationTestMode.Off);
}
