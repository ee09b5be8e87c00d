namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// Whom an item's public link lets in.
/// </summary>
public enum ShareAccess
{
    /// <summary>The item is not shared: the link lets no one in.</summary>
    None,

    /// <summary>Anyone who has the link.</summary>
    AnyoneWithLink,

    /// <summary>Anyone who has the link and is signed in.</summary>
    WhenAuthenticated,
}
