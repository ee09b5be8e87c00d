using QuareFen.MSConnect.Login;

namespace QuareFen.RecentFiles.Extensions;

/// <summary>
/// Compares a user with a session.
/// </summary>
public static class UserExtensions
{
    /// <summary>Whether <paramref name="user"/> is signed in to <paramref name="account"/> with <paramref name="token"/>.</summary>
    public static bool IsSame(this User user, string account, string token)
    {
        ArgumentNullException.ThrowIfNull(user);
        return user.Account == account && user.Token == token;
    }
}
