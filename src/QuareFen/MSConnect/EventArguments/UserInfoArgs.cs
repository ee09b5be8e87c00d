using QuareFen.MSConnect.Login;

namespace QuareFen.MSConnect.EventArguments;

/// <summary>
/// The session's user before and after a change.
/// </summary>
public sealed class UserInfoArgs(User oldUser, User newUser) : EventArgs
{
    /// <summary>The user as it was.</summary>
    public User OldUser { get; } = oldUser;

    /// <summary>The user as it is now.</summary>
    public User NewUser { get; } = newUser;
}
