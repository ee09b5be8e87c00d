/*
 * Styled spans a paragraph is built from: plain text, bold text and a line break that carries no
 * text. The private protected constructor keeps new run kinds inside this assembly.
 */
namespace QuareFen.Presentation.LibrariesUsed;

/// <summary>
/// One styled span of a rendered paragraph.
/// </summary>
public abstract class ParagraphRun
{
    private protected ParagraphRun()
    {
    }
}

public sealed class TextRun : ParagraphRun
{
    public TextRun(string text)
    {
        Text = text;
    }

    public string Text { get; }
}

public sealed class BoldRun : ParagraphRun
{
    public BoldRun(string text)
    {
        Text = text;
    }

    public string Text { get; }
}

public sealed class LineBreakRun : ParagraphRun
{
    public LineBreakRun()
    {
    }
}
