namespace QuareFen.RecentFiles.DataFilters;

/// <summary>
/// Which of the drive's recent and favourite files the application lists: the documents it opens.
/// </summary>
public interface IRecentFileFilter
{
    /// <summary>The kind of documents the application opens, as the drive names it.</summary>
    string Category { get; }

    /// <summary>The name endings of the documents the application opens, such as ".docx".</summary>
    IReadOnlyList<string> FileOpenExtensions { get; }
}
