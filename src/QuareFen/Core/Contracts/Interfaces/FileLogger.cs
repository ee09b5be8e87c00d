namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Appends each log line, with its time and level, to one log file in the given folder.
/// </summary>
public sealed class FileLogger : ILogger
{
    private readonly object gate = new();
    private readonly TimeProvider timeProvider;

    /// <summary>Logs into <c>log.txt</c> in <paramref name="folder"/>, creating the folder.</summary>
    public FileLogger(string folder, TimeProvider timeProvider)
    {
        ArgumentException.ThrowIfNullOrEmpty(folder);
        ArgumentNullException.ThrowIfNull(timeProvider);
        Directory.CreateDirectory(folder);
        Folder = folder;
        FilePath = Path.Combine(folder, "log.txt");
        this.timeProvider = timeProvider;
    }

    /// <summary>The folder the log files are written in.</summary>
    public string Folder { get; }

    /// <summary>The file the lines are appended to.</summary>
    public string FilePath { get; }

    /// <inheritdoc />
    public void LogDebug(string message) => Write("DEBUG", message, null);

    /// <inheritdoc />
    public void LogInfo(string message) => Write("INFO", message, null);

    /// <inheritdoc />
    public void LogWarn(string message) => Write("WARN", message, null);

    /// <inheritdoc />
    public void LogWarn(string message, Exception exception) => Write("WARN", message, exception);

    /// <inheritdoc />
    public void LogError(string message) => Write("ERROR", message, null);

    /// <inheritdoc />
    public void LogError(string message, Exception exception) => Write("ERROR", message, exception);

    private void Write(string level, string message, Exception? exception)
    {
        var line = $"{timeProvider.GetUtcNow():O} {level} {message}";
        if (exception is not null)
            line += Environment.NewLine + exception;

        // Lines from several threads must not interleave within the file.
        lock (gate)
            File.AppendAllText(FilePath, line + Environment.NewLine);
    }
}
