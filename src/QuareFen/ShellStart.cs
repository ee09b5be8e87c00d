using System.Diagnostics;

namespace QuareFen;

/// <summary>
/// Starts what opens a page or a folder.
/// </summary>
internal static class ShellStart
{
    /// <summary>
    /// Has the operating system's shell open <paramref name="target"/> with the program it opens
    /// such things with; or, where <paramref name="command"/> is given, runs that with
    /// <paramref name="target"/> as its one argument.
    /// </summary>
    public static void Open(string target, string? command)
    {
        var start = command is null
            ? new ProcessStartInfo(target) { UseShellExecute = true }
            : new ProcessStartInfo(command) { ArgumentList = { target } };

        // Only started, not waited for: the program shows the page or folder on its own.
        using var process = Process.Start(start);
    }
}
