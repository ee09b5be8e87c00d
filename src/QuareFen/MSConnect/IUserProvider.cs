using QuareFen.MSConnect.Login;

namespace QuareFen.MSConnect;

/// <summary>
/// Gives the session's user.
/// </summary>
public interface IUserProvider
{
    /// <summary>The session's user; not signed in when no account is.</summary>
    User User { get; }
}
