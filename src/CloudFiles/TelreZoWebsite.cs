/*
 * Opens the signed-in account's drive page in the browser: it asks the MSConnect service for a web
 * exchange code, pairs that code with the account, has the URL builder make the drive address, and
 * hands the address to the browser launcher.
 */
using QuareFen.Account.Authorization;
using QuareFen.MSConnect;
using MiraLor.OfficeSuiteUrl;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Opens the TelreZo website in the browser for the signed-in account.
/// </summary>
public sealed class TelreZoWebsite : ITelreZoWebsite
{
    private readonly IMSConnectService msConnectService;
    private readonly IOfficeSuiteUrlBuilder urlBuilder;
    private readonly IBrowserLauncher browser;

    /// <summary>
    /// Creates the website opener.
    /// </summary>
    public TelreZoWebsite(IMSConnectService msConnectService, IOfficeSuiteUrlBuilder urlBuilder, IBrowserLauncher browser)
    {
        ArgumentNullException.ThrowIfNull(msConnectService);
        ArgumentNullException.ThrowIfNull(urlBuilder);
        ArgumentNullException.ThrowIfNull(browser);

        this.msConnectService = msConnectService;
        this.urlBuilder = urlBuilder;
        this.browser = browser;
    }

    /// <inheritdoc />
    public async Task OpenAsync(CancellationToken cancellationToken)
    {
        // The code is fetched on each call, before the address is built, because the address
        // carries it. This is the only step the cancellation token reaches.
        string code = await msConnectService.GetExchangeCodeForWeb(cancellationToken);

        UserData user = new(code, msConnectService.User.Account);
        string url = urlBuilder.BuildBrowserDriveUrl(string.Empty, user);

        browser.Open(url);
    }
}
