namespace OfficeSuite.MSConnect.Exceptions;

/// <summary>
/// What the drive's server found wrong with a session.
/// </summary>
public enum ServerError
{
    /// <summary>No account is signed in.</summary>
    NotLogged,

    /// <summary>The account's token is unknown or no longer valid.</summary>
    Unauthorized,
}
