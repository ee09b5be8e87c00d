namespace QuareFen.Docking.Shared;

/// <summary>
/// The window of a content process, docked into a tab of the host.
/// </summary>
public interface IDockableWindow
{
    /// <summary>The id of the content process that owns the window.</summary>
    int ProcessId { get; }

    /// <summary>Asks the content to close; its process exits once it has.</summary>
    void Close();
}
