namespace QuareFen.Core.Contracts.Lifetime;

/// <summary>
/// A scope's lifetime that ends once, when <see cref="End"/> or <see cref="Dispose"/> is first called.
/// </summary>
public sealed class ScopeLifetime : IScopeLifetime, IDisposable
{
    private readonly CancellationTokenSource ended = new();

    /// <inheritdoc />
    public CancellationToken Ended => ended.Token;

    /// <summary>Ends the scope; later calls do nothing.</summary>
    public void End() => ended.Cancel();

    /// <summary>Ends the scope.</summary>
    public void Dispose() => End();
}
