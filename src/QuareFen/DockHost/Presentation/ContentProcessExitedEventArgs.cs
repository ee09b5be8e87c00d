namespace QuareFen.DockHost.Presentation;

/// <summary>
/// Tells that a content process launched under <see cref="Token"/> has exited.
/// </summary>
public sealed class ContentProcessExitedEventArgs : EventArgs
{
    /// <summary>Creates the arguments of one exit.</summary>
    public ContentProcessExitedEventArgs(Guid token, int exitCode, int processId, TimeSpan uptime)
    {
        Token = token;
        ExitCode = exitCode;
        ProcessId = processId;
        Uptime = uptime;
    }

    /// <summary>The registration token the content was launched under.</summary>
    public Guid Token { get; }

    /// <summary>The process's exit code; 0 is a clean exit.</summary>
    public int ExitCode { get; }

    /// <summary>The id of the process that exited.</summary>
    public int ProcessId { get; }

    /// <summary>How long the process ran.</summary>
    public TimeSpan Uptime { get; }
}
