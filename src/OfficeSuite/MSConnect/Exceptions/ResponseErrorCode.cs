namespace OfficeSuite.MSConnect.Exceptions;

/// <summary>
/// Why the drive's server refused a request.
/// </summary>
public enum ResponseErrorCode
{
    /// <summary>No item has the key asked for, or the caller may not see it.</summary>
    FileNotFound,

    /// <summary>The item belongs to another account.</summary>
    AccessDenied,

    /// <summary>The folder already holds an item of that name.</summary>
    DrivFileAlreadyExists,
}
