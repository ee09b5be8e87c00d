using OfficeSuite.MSConnect.Data;

namespace OfficeSuite.MSConnect.Exceptions;

/// <summary>
/// The drive's server answered a request with an error code.
/// </summary>
public sealed class ServerCodeErrorException(ApiErrorCode code)
    : Exception($"The drive answered with the error {code}.")
{
    /// <summary>The code the server answered with.</summary>
    public ApiErrorCode Code { get; } = code;
}
