using OfficeSuite.MSConnect.Contracts;
using QuareFen.MSConnect.EventArguments;

namespace QuareFen.MSConnect;

/// <summary>
/// The account session: the signed-in user and the drive's server to call for it.
/// </summary>
public interface IMSConnectService : IUserProvider
{
    /// <summary>The drive's server.</summary>
    IMSConnect Api { get; }

    /// <summary>Whether the session has been initialized; <see cref="InitFinished"/> was raised then.</summary>
    bool IsInitialized { get; }

    /// <summary>Raised once, when the session has been initialized.</summary>
    event EventHandler? InitFinished;

    /// <summary>Raised when an account not signed in before is signed in.</summary>
    event EventHandler<UserInfoArgs>? SignedIn;

    /// <summary>Raised when the signed-in account is signed out.</summary>
    event EventHandler<UserInfoArgs>? SignedOut;

    /// <summary>Raised on every change of the user.</summary>
    event EventHandler<UserInfoArgs>? UserInfoChanged;

    /// <summary>Asks the drive for a one-time code that signs the user in on its website.</summary>
    Task<string> GetExchangeCodeForWeb(CancellationToken cancellationToken);
}
