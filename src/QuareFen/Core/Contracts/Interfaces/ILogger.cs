namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Writes the application's diagnostic log.
/// </summary>
public interface ILogger
{
    /// <summary>Logs a detail useful only when tracing a problem.</summary>
    void LogDebug(string message);

    /// <summary>Logs a step of the application's normal work.</summary>
    void LogInfo(string message);

    /// <summary>Logs something unexpected that the application recovered from.</summary>
    void LogWarn(string message);

    /// <summary>Logs something unexpected that the application recovered from, with its exception.</summary>
    void LogWarn(string message, Exception exception);

    /// <summary>Logs a failure.</summary>
    void LogError(string message);

    /// <summary>Logs a failure with its exception.</summary>
    void LogError(string message, Exception exception);
}
