namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// One page of a list the drive's server keeps for the caller, and the list's change stamp, so
/// that a client that holds the list as of a stamp is told whether it changed since.
/// </summary>
/// <typeparam name="T">What the list holds.</typeparam>
public sealed class ChangedListPager<T>
{
    /// <summary>The page's items; null when the list has not changed since the stamp asked about.</summary>
    public IReadOnlyList<T>? Items { get; init; }

    /// <summary>Where the next page starts; null or empty after the last page.</summary>
    public string? Cursor { get; init; }

    /// <summary>The list's change stamp, which a later request passes to learn whether it changed.</summary>
    public long Changed { get; init; }
}
