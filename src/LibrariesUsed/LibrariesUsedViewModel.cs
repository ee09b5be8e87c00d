namespace QuareFen.Presentation.LibrariesUsed;

using System;
using System.Collections.Generic;

/// <summary>
/// The item sequence behind the Libraries pages and their targeting map.
/// </summary>
public sealed class LibrariesUsedViewModel
{
    private readonly LibrariesUsedDocument document;

    public LibrariesUsedViewModel(LibrariesUsedDocument document)
    {
        // Rejecting null here means the properties below never dereference a null document.
        ArgumentNullException.ThrowIfNull(document);
        this.document = document;
    }

    /// <summary>
    /// Items and anchor lookups both pass straight to the document, so the two always agree on
    /// positions.
    /// </summary>
    public IReadOnlyList<PageItem> Items => document.Items;

    public int IndexOfAnchor(string anchorId) => document.IndexOfAnchor(anchorId);
}
