// Stands in for signing in to the drive (the sign-in page and its exchange are not rebuilt): it
// signs a given account of the in-memory drive in to the account session.
using QuareFen.MSConnect;
using QuareFen.Presentation.Activation;

namespace QuareFen.Stubs;

/// <summary>
/// Signs <paramref name="account"/> of <paramref name="drive"/> in to <paramref name="session"/>,
/// with a new session token from the drive.
/// </summary>
public sealed class DriveAccountSignIn(InMemoryDrive drive, IMSConnectService session, string account) : IAccountSignIn
{
    /// <inheritdoc />
    public bool CanSignIn => true;

    /// <inheritdoc />
    public Task SignInAsync()
    {
        session.User.Set(drive.SignIn(account));
        return Task.CompletedTask;
    }
}
