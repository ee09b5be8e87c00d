using System;
using System.Globalization;

namespace QuareFen.Presentation.TabbedWindows;

/// <summary>
/// Handles the <c>/crashed-guest-pid</c> switch. The host uses this switch to name, on a relaunch
/// command line, the crashed process that the relaunch replaces.
/// </summary>
internal static class CrashRelaunchArguments
{
    /// <summary>
    /// The trailing '=' is part of the match, so the process id directly follows it.
    /// </summary>
    private const string Switch = "/crashed-guest-pid=";

    /// <summary>
    /// Returns the command line with the switch naming the crashed process, replacing any switch
    /// already there. A null or empty line gets the switch alone.
    /// </summary>
    internal static string AppendTo(string commandLine, int crashProcessId)
    {
        // Any earlier switch is dropped first, so a tab relaunched again names only the latest
        // crashed process.
        var withoutSwitch = RemoveFrom(commandLine) ?? string.Empty;
        // Invariant culture keeps the id as plain digits whatever the user's locale.
        var switchText = Switch + crashProcessId.ToString(CultureInfo.InvariantCulture);

        // With no other arguments the switch stands alone, with no leading space.
        return withoutSwitch.Length == 0
            ? switchText
            : $"{withoutSwitch} {switchText}";
    }

    /// <summary>
    /// Returns the command line without the switch, whatever process it named. The line is
    /// returned unchanged when the switch is not there.
    /// </summary>
    internal static string RemoveFrom(string commandLine)
    {
        if (string.IsNullOrEmpty(commandLine))
        {
            return commandLine;
        }

        /*
         * The switch ends where its argument ends: at the next space, or at the end of the line.
         *
         * The switch text inside another argument does not count. Only a switch at the start of
         * an argument is taken.
         */
        var start = IndexOfSwitch(commandLine);
        if (start < 0)
        {
            return commandLine;
        }

        var end = commandLine.IndexOf(' ', start);
        // With "a /crashed-guest-pid=5 b" the rest is "b", and the result is "a b".
        var rest = end < 0 ? string.Empty : commandLine[(end + 1)..];

        // Trimming removes the space left behind when the switch was first or last.
        return (commandLine[..start] + rest).Trim();
    }

    private static int IndexOfSwitch(string commandLine)
    {
        var index = 0;

        while ((index = commandLine.IndexOf(Switch, index, StringComparison.Ordinal)) >= 0)
        {
            // A match counts only at the start of the line or right after a space.
            if (index == 0 || commandLine[index - 1] == ' ')
            {
                return index;
            }

            // The search skips past an embedded match and keeps looking for one that starts an
            // argument.
            index += Switch.Length;
        }

        return -1;
    }
}
