namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// One page of a listing the drive's server gives in pages.
/// </summary>
/// <typeparam name="T">What the listing holds.</typeparam>
public interface IPager<out T>
{
    /// <summary>The page's items, in the server's order.</summary>
    IReadOnlyList<T> Items { get; }

    /// <summary>Where the next page starts; null or empty after the last page.</summary>
    string? Cursor { get; }
}
