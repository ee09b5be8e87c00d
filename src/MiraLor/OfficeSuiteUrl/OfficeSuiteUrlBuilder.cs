using QuareFen.Account.Authorization;

namespace MiraLor.OfficeSuiteUrl;

/// <summary>
/// Builds the suite's web addresses under one base address.
/// </summary>
public sealed class OfficeSuiteUrlBuilder : IOfficeSuiteUrlBuilder
{
    private readonly Uri baseAddress;

    /// <summary>Builds addresses under <paramref name="baseAddress"/>, such as "http://127.0.0.1:8080/".</summary>
    public OfficeSuiteUrlBuilder(Uri baseAddress)
    {
        ArgumentNullException.ThrowIfNull(baseAddress);
        this.baseAddress = baseAddress;
    }

    /// <inheritdoc />
    public string BuildDownloadTelreZoUrl(string referrer)
    {
        ArgumentException.ThrowIfNullOrEmpty(referrer);
        return new Uri(baseAddress, $"telrezo/download?ref={Uri.EscapeDataString(referrer)}").ToString();
    }

    /// <inheritdoc />
    public string BuildBrowserDriveUrl(string path, UserData user)
    {
        ArgumentNullException.ThrowIfNull(path);
        ArgumentNullException.ThrowIfNull(user);
        // Each folder of the path is escaped on its own, so its "/" separators stay.
        string escaped = string.Join('/', path.Split('/').Select(Uri.EscapeDataString));
        return new Uri(baseAddress,
            $"drive/{escaped}?account={Uri.EscapeDataString(user.Account)}&code={Uri.EscapeDataString(user.ExchangeCode)}").ToString();
    }
}
