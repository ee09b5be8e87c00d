namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// Maps <see cref="ShareAccess"/> to and from the names the drive's server uses.
/// </summary>
public static class ShareAccessFactory
{
    private const string Anyone = "anyone";
    private const string Authenticated = "authenticated";

    /// <summary>The access the server's name stands for; a missing or unknown name is not shared.</summary>
    public static ShareAccess FromMSConnectString(string? access) => access switch
    {
        Anyone => ShareAccess.AnyoneWithLink,
        Authenticated => ShareAccess.WhenAuthenticated,
        _ => ShareAccess.None,
    };

    /// <summary>The server's name for <paramref name="access"/>; null for <see cref="ShareAccess.None"/>.</summary>
    public static string? ToMSConnectString(ShareAccess access) => access switch
    {
        ShareAccess.AnyoneWithLink => Anyone,
        ShareAccess.WhenAuthenticated => Authenticated,
        _ => null,
    };
}
