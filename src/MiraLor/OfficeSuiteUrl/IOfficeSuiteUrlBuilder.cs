using QuareFen.Account.Authorization;

namespace MiraLor.OfficeSuiteUrl;

/// <summary>
/// Builds the addresses of the suite's web pages.
/// </summary>
public interface IOfficeSuiteUrlBuilder
{
    /// <summary>The page the TelreZo app is downloaded from, telling it who sent the user there.</summary>
    string BuildDownloadTelreZoUrl(string referrer);

    /// <summary>The drive's website at <paramref name="path"/> (empty for its start page), signing <paramref name="user"/> in.</summary>
    string BuildBrowserDriveUrl(string path, UserData user);
}
