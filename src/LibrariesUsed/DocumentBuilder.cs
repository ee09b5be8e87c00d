/*
 * Accumulates page items in call order while keeping running tallies of each item kind, bold runs,
 * line breaks and non-breaking spaces, then turns them into a document. Library titles also record
 * their item position under their anchor, so the document can find a heading by anchor. Build can
 * be called at any point and takes the items and counts gathered so far.
 */
namespace QuareFen.Presentation.LibrariesUsed;

internal sealed class DocumentBuilder
{
    internal void AddSectionHeading(string text)
    {
        sectionHeadings++;
        nonBreakingSpaces += CountNonBreakingSpaces(text);
        items.Add(new SectionHeadingItem(text));
    }

    internal void AddIndexEntry(string label, string? anchorId)
    {
        indexEntries++;
        nonBreakingSpaces += CountNonBreakingSpaces(label);
        items.Add(new IndexEntryItem(label, anchorId));
    }

    internal void AddLibraryTitle(string anchorId, ParagraphRun[] runs)
    {
        libraryTitles++;
        Count(runs);
        // Only the first title with a given anchor is recorded; a later duplicate still gets an
        // item, but lookups go to the earlier one. The position is taken before Add, so it is the
        // index this title will occupy: with 5 items already present, the title is at position 5.
        if (!anchorPositions.ContainsKey(anchorId))
        {
            anchorPositions.Add(anchorId, items.Count);
        }
        items.Add(new LibraryTitleItem(anchorId, runs));
    }

    internal void AddParagraph(ParagraphRun[] runs)
    {
        bodyParagraphs++;
        Count(runs);
        items.Add(new ParagraphItem(runs));
    }

    internal void AddRule()
    {
        rules++;
        items.Add(new RuleItem());
    }

    internal LibrariesUsedDocument Build()
    {
        var census = new DocumentCensus(
            sectionHeadings, indexEntries, libraryTitles, bodyParagraphs, rules,
            lineBreaks, boldRuns, nonBreakingSpaces);

        return new LibrariesUsedDocument(items.ToArray(), anchorPositions, census);
    }

    /// <summary>
    /// Checks the text one character at a time for U+00A0; an empty string gives 0.
    /// </summary>
    private static int CountNonBreakingSpaces(string text)
    {
        var count = 0;
        foreach (var character in text)
        {
            if (character == '\u00A0') count++;
        }
        return count;
    }

    /// <summary>
    /// Only text and bold runs carry text, so only they add non-breaking spaces; a run type not
    /// matched here adds to no count.
    /// </summary>
    private void Count(ParagraphRun[] runs)
    {
        foreach (var run in runs)
        {
            switch (run)
            {
                case TextRun plain:
                    nonBreakingSpaces += CountNonBreakingSpaces(plain.Text);
                    break;
                case BoldRun bold:
                    boldRuns++;
                    nonBreakingSpaces += CountNonBreakingSpaces(bold.Text);
                    break;
                case LineBreakRun:
                    lineBreaks++;
                    break;
            }
        }
    }

    private readonly List<PageItem> items = new();
    private readonly Dictionary<string, int> anchorPositions = new(StringComparer.Ordinal);
    private int sectionHeadings;
    private int indexEntries;
    private int libraryTitles;
    private int bodyParagraphs;
    private int rules;
    private int lineBreaks;
    private int boldRuns;
    private int nonBreakingSpaces;
}
