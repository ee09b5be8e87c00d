namespace OfficeSuite.MSConnect.Exceptions;

/// <summary>
/// The drive's server could not be reached.
/// </summary>
public sealed class ServerUnavailableException()
    : Exception("The drive's server could not be reached.");
