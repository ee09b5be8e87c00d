namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// A file of a recent or favourite list: the file, the folder it is in and how it is shared.
/// </summary>
public sealed class ListedFileResult : FileResult
{
    /// <summary>The folder the file is in; its chain ends with the owner's root, whose name is empty.</summary>
    public FolderResult? Parent { get; init; }

    /// <summary>Whom the file's public link lets in, as the server names it; null when no one.</summary>
    public string? PublicAccess { get; init; }

    /// <summary>Whether the file is shared with other accounts.</summary>
    public bool IsShared { get; init; }

    /// <summary>What the caller may do with the file: "write" or "read".</summary>
    public string Access { get; init; } = string.Empty;
}

/// <summary>
/// A folder in a listed file's chain of folders.
/// </summary>
/// <param name="Name">The folder's name, ending with "/"; empty for the root.</param>
/// <param name="Parent">The folder it is in; null for the root.</param>
public sealed record FolderResult(string Name, FolderResult? Parent);
