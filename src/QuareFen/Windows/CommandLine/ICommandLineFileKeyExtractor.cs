using System.Diagnostics.CodeAnalysis;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace QuareFen.Windows.CommandLine;

/// <summary>
/// Reads which document a launch's arguments name.
/// </summary>
public interface ICommandLineFileKeyExtractor
{
    /// <summary>False when the arguments name no document.</summary>
    bool TryExtract(IReadOnlyList<string> arguments, [MaybeNullWhen(false)] out FileKey fileKey);
}
