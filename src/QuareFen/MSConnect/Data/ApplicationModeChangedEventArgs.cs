namespace QuareFen.MSConnect.Data;

/// <summary>
/// Tells that the edition's access state changed; handlers read the new values from the sender.
/// </summary>
public sealed class ApplicationModeChangedEventArgs : EventArgs
{
}
