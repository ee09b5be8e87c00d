using OfficeSuite.MSConnect.Contracts;
using QuareFen.MSConnect.EventArguments;
using QuareFen.MSConnect.Login;

namespace QuareFen.MSConnect;

/// <summary>
/// The account session over the drive's server: it holds one <see cref="Login.User"/>, which
/// signing in or out changes through <see cref="User.Set"/>, and announces each change.
/// </summary>
public sealed class MSConnectService : IMSConnectService
{
    /// <summary>A session that no account is signed in to yet.</summary>
    public MSConnectService(IMSConnect api)
    {
        ArgumentNullException.ThrowIfNull(api);
        Api = api;
        User.Changed += OnUserChanged;
    }

    /// <inheritdoc />
    public User User { get; } = User.NotLogged;

    /// <inheritdoc />
    public IMSConnect Api { get; }

    /// <inheritdoc />
    public bool IsInitialized { get; private set; }

    /// <inheritdoc />
    public event EventHandler? InitFinished;

    /// <inheritdoc />
    public event EventHandler<UserInfoArgs>? SignedIn;

    /// <inheritdoc />
    public event EventHandler<UserInfoArgs>? SignedOut;

    /// <inheritdoc />
    public event EventHandler<UserInfoArgs>? UserInfoChanged;

    /// <summary>Marks the session initialized and raises <see cref="InitFinished"/>, once.</summary>
    public void Initialize()
    {
        if (IsInitialized)
            return;

        IsInitialized = true;
        InitFinished?.Invoke(this, EventArgs.Empty);
    }

    /// <inheritdoc />
    public Task<string> GetExchangeCodeForWeb(CancellationToken cancellationToken) =>
        Api.CreateExchangeCode(User.Account, User.Token, cancellationToken);

    private void OnUserChanged(object? sender, UserInfoArgs args)
    {
        UserInfoChanged?.Invoke(this, args);

        // A new token for the account already signed in is no new sign-in.
        if (args.NewUser.IsLogged && !(args.OldUser.IsLogged && args.OldUser.Account == args.NewUser.Account))
            SignedIn?.Invoke(this, args);
        else if (args.OldUser.IsLogged && !args.NewUser.IsLogged)
            SignedOut?.Invoke(this, args);
    }
}
