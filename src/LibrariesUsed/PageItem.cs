/*
 * Item kinds that make up the Libraries page sequence: section headings, index entries that point
 * at an anchor id, library titles, paragraphs of styled runs, and rules that carry no data. The
 * private protected constructor lets only classes in this assembly derive from PageItem, so code
 * that switches over items sees just these kinds.
 */
namespace QuareFen.Presentation.LibrariesUsed;

using System.Collections.Generic;

public abstract class PageItem
{
    private protected PageItem()
    {
    }
}

public sealed class SectionHeadingItem : PageItem
{
    public SectionHeadingItem(string text)
    {
        Text = text;
    }

    public string Text { get; }
}

public sealed class IndexEntryItem : PageItem
{
    public IndexEntryItem(string label, string anchorId)
    {
        Label = label;
        AnchorId = anchorId;
    }

    public string Label { get; }

    public string AnchorId { get; }
}

public sealed class LibraryTitleItem : PageItem
{
    public LibraryTitleItem(string anchorId, IReadOnlyList<ParagraphRun> runs)
    {
        AnchorId = anchorId;
        Runs = runs;
        // Text is joined once here from the runs, so later changes to the runs list are not
        // reflected in it.
        Text = LibrariesUsedText.Join(runs);
    }

    public string AnchorId { get; }

    public IReadOnlyList<ParagraphRun> Runs { get; }

    public string Text { get; }
}

public sealed class ParagraphItem : PageItem
{
    public ParagraphItem(IReadOnlyList<ParagraphRun> runs)
    {
        Runs = runs;
    }

    public IReadOnlyList<ParagraphRun> Runs { get; }
}

public sealed class RuleItem : PageItem
{
}
