namespace QuareFen.Presentation.Activation;

/// <summary>
/// Whether a sign in can be started.
/// </summary>
public interface IAccountSignInAvailability
{
    /// <summary>
    /// Whether a sign in can be started now; read it before calling SignInAsync.
    /// </summary>
    bool CanSignIn { get; }
}
