namespace QuareFen.RecentFiles.DataFilters;

/// <summary>
/// The documents of one category with the given name endings.
/// </summary>
public sealed class RecentFileFilter : IRecentFileFilter
{
    /// <summary>Lists the documents of <paramref name="category"/> whose names end with one of <paramref name="fileOpenExtensions"/>.</summary>
    public RecentFileFilter(string category, IEnumerable<string> fileOpenExtensions)
    {
        ArgumentNullException.ThrowIfNull(category);
        ArgumentNullException.ThrowIfNull(fileOpenExtensions);
        Category = category;
        FileOpenExtensions = fileOpenExtensions.ToList();
    }

    /// <inheritdoc />
    public string Category { get; }

    /// <inheritdoc />
    public IReadOnlyList<string> FileOpenExtensions { get; }
}
