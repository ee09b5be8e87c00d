namespace QuareFen.Core.Contracts;

/// <summary>
/// A value together with the handle whose disposal ends its lifetime.
/// </summary>
/// <typeparam name="T">The type of the owned value.</typeparam>
public sealed class Owned<T> : IDisposable
{
    private readonly IDisposable lifetime;

    /// <summary>Pairs the value with the handle that ends it.</summary>
    /// <param name="value">The owned value.</param>
    /// <param name="lifetime">Disposed when the owner is done with the value.</param>
    public Owned(T value, IDisposable lifetime)
    {
        ArgumentNullException.ThrowIfNull(lifetime);
        Value = value;
        this.lifetime = lifetime;
    }

    /// <summary>The owned value.</summary>
    public T Value { get; }

    /// <summary>Ends the value's lifetime.</summary>
    public void Dispose() => lifetime.Dispose();
}
