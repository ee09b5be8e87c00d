namespace QuareFen.Core.Contracts.Lifetime;

/// <summary>
/// The lifetime of a scope, such as a window.
/// </summary>
public interface IScopeLifetime
{
    /// <summary>Cancelled when the scope ends.</summary>
    CancellationToken Ended { get; }
}
