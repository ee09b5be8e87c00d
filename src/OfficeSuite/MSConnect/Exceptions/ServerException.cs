namespace OfficeSuite.MSConnect.Exceptions;

/// <summary>
/// The drive's server would not serve the caller's session.
/// </summary>
public sealed class ServerException(ServerError serverError)
    : Exception($"The drive did not accept the session: {serverError}.")
{
    /// <summary>What the server found wrong with the session.</summary>
    public ServerError ServerError { get; } = serverError;
}
