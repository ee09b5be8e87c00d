namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// The lock that <see cref="IAutomaticDialogs.LockAsync"/> hands out when a dialog may not be shown
/// in the current situation. Disposing is a no-op: nothing was taken.
/// </summary>
internal sealed class RefusedAutomaticDialogLock : IAutomaticDialogLock
{
	internal RefusedAutomaticDialogLock(AutomaticDialogsUnavailableReason reason)
		=> this.Reason = reason;

	/// <summary>
	/// Always false; Reason tells callers why, and they must not show the dialog.
	/// </summary>
	public bool IsGranted => false;

	public AutomaticDialogsUnavailableReason? Reason { get; }

	public void Dispose()
	{ }
}
