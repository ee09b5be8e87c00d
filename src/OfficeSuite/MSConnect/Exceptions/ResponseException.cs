namespace OfficeSuite.MSConnect.Exceptions;

/// <summary>
/// The drive's server refused a request for a reason it names.
/// </summary>
public sealed class ResponseException(ResponseErrorCode code)
    : Exception($"The drive refused the request: {code}.")
{
    /// <summary>Why the request was refused.</summary>
    public ResponseErrorCode Code { get; } = code;
}
