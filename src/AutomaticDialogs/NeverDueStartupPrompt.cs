namespace QuareFen.Presentation.AutomaticDialogs;
#pragma warning disable WMC10004

/// <summary>
/// The <see cref="IStartupPrompt"/> that is never due and shows nothing.
/// </summary>
public sealed class NeverDueStartupPrompt : IStartupPrompt
{
	/// <summary>The one instance, since the prompt carries no state at all.</summary>
	public static NeverDueStartupPrompt Instance { get; } = new();

	/// <summary>
	/// Private so Instance stays the only object of this type.
	/// </summary>
	private NeverDueStartupPrompt()
	{ }

	/// <summary>
	/// Kind None is neither Mandatory nor Engagement, so the policy would neither stop at it nor
	/// count it against the engagement slot.
	/// </summary>
	public StartupPromptKind Kind => StartupPromptKind.None;

	public Task<bool> IsDueAsync(CancellationToken cancellation)
		=> Task.FromResult(false);

	public Task ShowAsync(IAutomaticDialogLock dialogLock, CancellationToken cancellation)
		=> Task.CompletedTask;
}
