namespace QuareFen.Presentation.LibrariesUsed;

/// <summary>
/// The built page: items in drawing order, heading anchors mapped to their positions, and the
/// census.
/// </summary>
public sealed class LibrariesUsedDocument(
    PageItem[] items,
    Dictionary<string, int> anchorPositions,
    DocumentCensus census)
{
    private readonly Dictionary<string, int> anchorPositions = anchorPositions;

    public IReadOnlyList<PageItem> Items { get; } = items;
    public DocumentCensus Census { get; } = census;

    /// <summary>
    /// The <see cref="Items"/> position a page heading is drawn at, or -1 if no heading carries that anchor.
    /// </summary>
    public int IndexOfAnchor(string anchorId) =>
        anchorPositions.TryGetValue(anchorId, out var position) ? position : -1;

    /// <summary>
    /// One entry per distinct anchor, in whatever order the dictionary gives.
    /// </summary>
    public IReadOnlyCollection<string> Anchors => anchorPositions.Keys;
}
