namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// Asks for a page of the items other accounts shared with the caller.
/// </summary>
public sealed class ListSharedFilesRequest
{
    /// <summary>Which file names to keep; null keeps every one.</summary>
    public Filter? Filter { get; init; }

    /// <summary>Which page, and how large.</summary>
    public ListOptions Options { get; init; } = new();

    /// <summary>The order of the items; null for the server's own, the newest share first.</summary>
    public SortOrder? SortOrder { get; init; }

    /// <summary>Whether folders or files are listed.</summary>
    public DirsOrFiles DirsOrFiles { get; init; }
}

/// <summary>
/// Keeps the files whose names end with one of <see cref="Suffixes"/>.
/// </summary>
public sealed class Filter
{
    /// <summary>The name endings kept, such as ".docx", compared case-insensitively.</summary>
    public List<string> Suffixes { get; init; } = [];
}

/// <summary>
/// Which page of a listing is asked for.
/// </summary>
public sealed class ListOptions
{
    /// <summary>Where the page starts; null for the first page.</summary>
    public string? Cursor { get; init; }

    /// <summary>At most how many items the page holds.</summary>
    public int Size { get; init; }
}

/// <summary>
/// The order a listing is given in.
/// </summary>
public sealed class SortOrder
{
    /// <summary>What the items are ordered by.</summary>
    public SortNames Sort { get; init; }

    /// <summary>Which way.</summary>
    public SortDirection Direction { get; init; }
}

/// <summary>What a listing can be ordered by.</summary>
public enum SortNames
{
    /// <summary>The items' names.</summary>
    Name,
}

/// <summary>Which way a listing is ordered.</summary>
public enum SortDirection
{
    /// <summary>From the least to the greatest.</summary>
    Ascending,
}

/// <summary>Whether a listing gives folders or files.</summary>
public enum DirsOrFiles
{
    /// <summary>Folders only.</summary>
    Dirs,

    /// <summary>Files only.</summary>
    Files,
}
