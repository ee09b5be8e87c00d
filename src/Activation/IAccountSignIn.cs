namespace QuareFen.Presentation.Activation;

/// <summary>
/// A way to sign in to an account.
/// </summary>
public interface IAccountSignIn : IAccountSignInAvailability
{
    /// <summary>
    /// Starts a sign in and completes when it has been accepted.
    /// </summary>
    public Task SignInAsync();
}
