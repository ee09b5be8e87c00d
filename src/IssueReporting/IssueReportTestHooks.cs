using QuareFen.Configuration;

namespace QuareFen.Presentation.IssueReporting;

/// <summary>
/// The report window's simulation switches, offered when the test configuration offers test controls.
/// </summary>
public sealed class IssueReportTestHooks : IIssueReportTestHooks
{
    private readonly ITestConfiguration testConfiguration;

    /// <summary>Offers the switches as <paramref name="testConfiguration"/> says.</summary>
    public IssueReportTestHooks(ITestConfiguration testConfiguration)
    {
        ArgumentNullException.ThrowIfNull(testConfiguration);
        this.testConfiguration = testConfiguration;
    }

    /// <inheritdoc />
    public bool AreOffered => testConfiguration.OffersTestControls;

    /// <inheritdoc />
    public bool SlowSending { get; set; }

    /// <inheritdoc />
    public bool FailSending { get; set; }

    /// <inheritdoc />
    public bool IgnoreSendLimit { get; set; }
}
