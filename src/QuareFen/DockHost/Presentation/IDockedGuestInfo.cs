namespace QuareFen.DockHost.Presentation;

/// <summary>
/// What is known of a content process (a guest) docked in a tab.
/// </summary>
public interface IDockedGuestInfo
{
    /// <summary>The guest's process id; 0 while no window is attached.</summary>
    int GuestProcessId { get; }

    /// <summary>The command line the guest was launched with.</summary>
    string CommandLine { get; }
}
