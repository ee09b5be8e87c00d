namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Which state a TelreZo pane shows: before the first account answer, signed out or signed in.
/// </summary>
public enum TelreZoPaneState
{
    /// <summary>
    /// Initializing holds until the first account answer decides between the other two states.
    /// </summary>
    Initializing,
    SignedOut,
    SignedIn
}
