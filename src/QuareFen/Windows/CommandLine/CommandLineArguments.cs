using System.Text;

namespace QuareFen.Windows.CommandLine;

/// <summary>
/// Splits a command line into its arguments, and quotes a value for one: arguments are separated by
/// spaces, a quoted part may hold spaces, and a doubled quote inside it stands for a quote.
/// </summary>
public static class CommandLineArguments
{
    /// <summary>The arguments of the command line, quotes taken off.</summary>
    public static IReadOnlyList<string> Split(string commandLine)
    {
        ArgumentNullException.ThrowIfNull(commandLine);
        var arguments = new List<string>();
        var current = new StringBuilder();
        var quoted = false;
        var started = false;

        for (var i = 0; i < commandLine.Length; i++)
        {
            var c = commandLine[i];
            if (c == '"')
            {
                started = true;
                if (quoted && i + 1 < commandLine.Length && commandLine[i + 1] == '"')
                {
                    current.Append('"');
                    i++;
                }
                else
                {
                    quoted = !quoted;
                }
            }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (started)
                {
                    arguments.Add(current.ToString());
                    current.Clear();
                    started = false;
                }
            }
            else
            {
                current.Append(c);
                started = true;
            }
        }

        if (started)
        {
            arguments.Add(current.ToString());
        }

        return arguments;
    }

    /// <summary>The value quoted, so that <see cref="Split"/> reads it back whole.</summary>
    internal static string Quote(string value) => $"\"{value.Replace("\"", "\"\"")}\"";
}
