// Stands in for the window of an editor process that a tab hosts.
using QuareFen.Docking.Shared;

namespace QuareFen.Stubs;

/// <summary>
/// The window of one stand-in editor process: the command line it was launched with, and
/// whether the host has asked it to close.
/// </summary>
public sealed class EditorWindow : IDockableWindow
{
    internal EditorWindow(int processId, string commandLine, TabLoadPhase phase)
    {
        ProcessId = processId;
        CommandLine = commandLine;
        Phase = phase;
    }

    /// <inheritdoc />
    public int ProcessId { get; }

    /// <summary>The command line the editor was launched with.</summary>
    public string CommandLine { get; }

    /// <summary>Why the editor was launched.</summary>
    public TabLoadPhase Phase { get; }

    /// <summary>True once the host has asked the editor to close.</summary>
    public bool IsCloseRequested { get; private set; }

    /// <inheritdoc />
    /// <remarks>The editor exits when <see cref="EditorWindowFactory.Exit"/> is called for it.</remarks>
    public void Close() => IsCloseRequested = true;
}
