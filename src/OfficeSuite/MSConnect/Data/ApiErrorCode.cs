namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// The error codes the drive's server answers a listing, rename or delete with.
/// </summary>
public enum ApiErrorCode
{
    /// <summary>A code the client does not know.</summary>
    Undefined,

    /// <summary>No item has the key asked for.</summary>
    FileNotFound,

    /// <summary>The item belongs to another account, or the caller may not see it.</summary>
    AccessDenied,

    /// <summary>The folder already holds an item of that name.</summary>
    FileAlreadyExists,
}
