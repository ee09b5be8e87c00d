namespace QuareFen.Presentation.LibrariesUsed;

using System.Collections.Generic;
using System.Text;

/// <summary>
/// The plain text of a sequence of paragraph runs: text and bold runs verbatim, a break as a
/// line feed.
/// </summary>
public static class LibrariesUsedText
{
    public static string Join(IReadOnlyList<ParagraphRun> runs)
    {
        // A lone text run is returned as is, with no builder; an empty list falls through and
        // yields an empty string.
        if (runs.Count == 1 && runs[0] is TextRun single)
        {
            return single.Text;
        }

        StringBuilder builder = new();
        foreach (ParagraphRun run in runs)
        {
            switch (run)
            {
                case TextRun text:
                    builder.Append(text.Text);
                    break;
                case BoldRun bold:
                    builder.Append(bold.Text);
                    break;
                // A break becomes a line feed, so a title with a break joins to two lines.
                case LineBreakRun:
                    builder.Append('\n');
                    break;
            }
        }

        return builder.ToString();
    }
}
