namespace QuareFen.Presentation.LibrariesUsed;

using System.Collections.Generic;
using System.Text;

/// <summary>
/// Assembles the runs of one paragraph: whitespace collapses to single spaces, a leading space is
/// dropped, and a line break resets the leading-space rule.
/// </summary>
internal sealed class ParagraphAssembler
{
    private readonly List<ParagraphRun> runs = new();

    private readonly StringBuilder plain = new();

    private bool pendingSpace;

    private bool suppressSpace = true;

    internal void AddText(string text) => Append(text, bold: false);

    internal void AddBold(string text) => Append(text, bold: true);

    internal void AddLineBreak()
    {
        // A space before a break is dropped, and the suppress flag below drops any space after it.
        pendingSpace = false;
        FlushPlain();
        runs.Add(new LineBreakRun());
        suppressSpace = true;
    }

    internal ParagraphRun[] Build()
    {
        // Trailing whitespace is never emitted, because a pending space is written only ahead of a
        // following character.
        FlushPlain();
        return runs.ToArray();
    }

    private void Append(string text, bool bold)
    {
        // A bold span gets its own buffer, while plain text accumulates across calls into one text
        // run.
        StringBuilder target = bold ? new StringBuilder() : plain;

        foreach (char character in text)
        {
            if (IsCollapsible(character))
            {
                // Raised even at the start of a run, so a first space is already owed where the
                // next non-whitespace character lands.
                if (!suppressSpace)
                {
                    pendingSpace = true;
                }

                continue;
            }

            if (pendingSpace)
            {
                (target.Length > 0 ? target : plain).Append(' ');
                pendingSpace = false;
            }

            target.Append(character);
            suppressSpace = false;
        }

        // A bold call holding only whitespace adds no run, but it can still leave a space pending
        // for the next text.
        if (bold && target.Length > 0)
        {
            FlushPlain();
            runs.Add(new BoldRun(target.ToString()));
        }
    }

    private void FlushPlain()
    {
        if (plain.Length > 0)
        {
            runs.Add(new TextRun(plain.ToString()));
            plain.Clear();
        }
    }

    /// <summary>
    /// Only ASCII whitespace collapses; a non-breaking space is kept as text.
    /// </summary>
    internal static bool IsCollapsible(char character) =>
        character is ' ' or '\t' or '\n' or '\r' or '\f';

    internal static bool IsCollapsibleOnly(string text)
    {
        foreach (char character in text)
        {
            if (!IsCollapsible(character))
            {
                return false;
            }
        }

        return true;
    }
}
