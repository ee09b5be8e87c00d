namespace QuareFen.Presentation.AutomaticDialogs;
#pragma warning disable WMC10004

/// <summary>
/// The occasion in which the startup prompts are shown: it can be claimed only once per app run.
/// </summary>
public sealed class StartupOccasion
{
	/// <summary>
	/// 0 while free, 1 once claimed; it never goes back to 0.
	/// </summary>
	private int claimed;

	/// <summary><c>true</c> once the occasion is taken - it will not run again in this app run.</summary>
	public bool IsClaimed
		=> Volatile.Read(in this.claimed) != 0;

	/// <summary>
	/// Claims the occasion in a thread safe way. Only the first caller gets <c>true</c>;
	/// every later call returns <c>false</c>.
	/// </summary>
	public bool TryClaim()
		=> Interlocked.Exchange(ref this.claimed, 1) == 0;
}
