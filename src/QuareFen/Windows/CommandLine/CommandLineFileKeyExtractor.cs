/*
 * Reads a split command line back into the document it names: each argument of the form
 * "/switch=value" is kept by its switch, and the known switch sets are then tried in a fixed
 * order.
 */
using System.Diagnostics.CodeAnalysis;
using MiraLor.FileSystemInteractions.XmlSerialization;
using static QuareFen.Windows.CommandLine.ArgumentsBuilder;

namespace QuareFen.Windows.CommandLine;

/// <summary>
/// Reads the command lines <see cref="ArgumentsBuilder"/> builds back into the document they name.
/// Other switches, such as the one a relaunch after a crash adds, are passed over.
/// </summary>
public sealed class CommandLineFileKeyExtractor : ICommandLineFileKeyExtractor
{
    /// <inheritdoc />
    public bool TryExtract(IReadOnlyList<string> arguments, [MaybeNullWhen(false)] out FileKey fileKey)
    {
        ArgumentNullException.ThrowIfNull(arguments);
        var values = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var argument in arguments)
        {
            // The key keeps the '=', so it matches the switch constants of ArgumentsBuilder;
            // "/open=C:\a.txt" gives "/open=" and "C:\a.txt".
            var end = argument.IndexOf('=');
            if (argument.StartsWith('/') && end > 0)
            {
                // A repeated switch keeps its last value.
                values[argument[..(end + 1)]] = argument[(end + 1)..];
            }
        }

        // An open switch wins over recovery, then drive file, then shared link; the name switch is
        // not read.
        fileKey = values switch
        {
            _ when values.TryGetValue(OpenSwitch, out var path) => new LocalFileKey(path),
            _ when values.TryGetValue(RecoverNewSwitch, out var name) => new NewFileKey(name),
            _ when values.TryGetValue(CloudFileSwitch, out var key)
                && values.TryGetValue(AccountSwitch, out var account)
                && values.TryGetValue(FileAccountSwitch, out var fileAccount) => new CloudFileKey(account, fileAccount, key),
            _ when values.TryGetValue(SharedLinkSwitch, out var key)
                && values.TryGetValue(FileAccountSwitch, out var fileAccount) => new SharedLinkKey(new CloudFileId(fileAccount, key)),
            _ => null
        };
        return fileKey is not null;
    }
}
