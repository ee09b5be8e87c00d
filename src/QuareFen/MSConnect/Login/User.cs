using QuareFen.MSConnect.EventArguments;

namespace QuareFen.MSConnect.Login;

/// <summary>
/// The account a session is signed in with, and its token; changed in place by <see cref="Set"/>,
/// so every holder of the session's user sees the change.
/// </summary>
public sealed class User
{
    /// <summary>A user signed in to <paramref name="account"/> with <paramref name="token"/>.</summary>
    public User(string account, string token, string? name, string? currentAlias)
    {
        ArgumentNullException.ThrowIfNull(account);
        ArgumentNullException.ThrowIfNull(token);
        Account = account;
        Token = token;
        Name = name;
        CurrentAlias = currentAlias;
    }

    /// <summary>A new user that no account is signed in with.</summary>
    public static User NotLogged => new(string.Empty, string.Empty, null, null);

    /// <summary>The signed-in account; empty when none is.</summary>
    public string Account { get; private set; }

    /// <summary>The session's token; empty when no account is signed in.</summary>
    public string Token { get; private set; }

    /// <summary>The account holder's name.</summary>
    public string? Name { get; private set; }

    /// <summary>The alias the account shows itself under.</summary>
    public string? CurrentAlias { get; private set; }

    /// <summary>Whether an account is signed in.</summary>
    public bool IsLogged => Token.Length > 0;

    /// <summary>Raised by <see cref="Set"/>, with the user as it was and as it is now.</summary>
    internal event EventHandler<UserInfoArgs>? Changed;

    /// <summary>Takes on the account, token, name and alias of <paramref name="user"/>.</summary>
    public void Set(User user)
    {
        ArgumentNullException.ThrowIfNull(user);
        var old = new User(Account, Token, Name, CurrentAlias);
        (Account, Token, Name, CurrentAlias) = (user.Account, user.Token, user.Name, user.CurrentAlias);
        Changed?.Invoke(this, new UserInfoArgs(old, new User(Account, Token, Name, CurrentAlias)));
    }
}
