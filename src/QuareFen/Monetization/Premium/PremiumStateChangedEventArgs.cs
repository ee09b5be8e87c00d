namespace QuareFen.Monetization.Premium;

/// <summary>
/// Carries the access state before and after a change.
/// </summary>
public sealed class PremiumStateChangedEventArgs(PremiumSnapshot oldState, PremiumSnapshot newState) : EventArgs
{
    /// <summary>The state before the change.</summary>
    public PremiumSnapshot OldState { get; } = oldState ?? throw new ArgumentNullException(nameof(oldState));

    /// <summary>The state after the change.</summary>
    public PremiumSnapshot NewState { get; } = newState ?? throw new ArgumentNullException(nameof(newState));
}
