/*
 * An unchanging tally of how many of each item and run kind a built document holds, taken when the
 * builder finishes; every count is set at construction and can only be read.
 */
namespace QuareFen.Presentation.LibrariesUsed;

public sealed class DocumentCensus(
    int sectionHeadings,
    int indexEntries,
    int libraryTitles,
    int bodyParagraphs,
    int rules,
    int lineBreaks,
    int boldRuns,
    int nonBreakingSpaces)
{
    public int SectionHeadings { get; } = sectionHeadings;
    public int IndexEntries { get; } = indexEntries;
    public int LibraryTitles { get; } = libraryTitles;
    public int BodyParagraphs { get; } = bodyParagraphs;
    public int Rules { get; } = rules;
    public int LineBreaks { get; } = lineBreaks;
    public int BoldRuns { get; } = boldRuns;
    public int NonBreakingSpaces { get; } = nonBreakingSpaces;
}
