/*
 * Parses a normalized fragment with an XmlReader and feeds the builder: top-level li, a, p, h3 and
 * hr become index entries, library titles, paragraphs, section headings and rules, and any other
 * element, or text outside a block, is rejected. ReadRuns walks the inline content of each block,
 * tracking bold nesting and the first anchor href. XML parse errors are rethrown as the same
 * format exception used for content errors, naming the source.
 */
using System.Xml;

namespace QuareFen.Presentation.LibrariesUsed;

internal static class HtmlFragmentReader
{
    private const string AnchorElement = "a";
    private const string BoldElement = "b";
    private const string LineBreakElement = "br";
    private const string ListItemElement = "li";
    private const string ParagraphElement = "p";
    private const string RuleElement = "hr";
    private const string SectionHeadingElement = "h3";
    private const string SpanElement = "span";

    /// <summary>
    /// DTDs are prohibited and no resolver is set, so only the fragment text itself is parsed;
    /// whitespace is kept because it is part of paragraph text.
    /// </summary>
    private static readonly XmlReaderSettings FragmentSettings = new()
    {
        DtdProcessing = DtdProcessing.Prohibit,
        XmlResolver = null,
        IgnoreComments = true,
        IgnoreWhitespace = false,
    };

    internal static void ReadInto(string fragment, string sourceName, DocumentBuilder builder)
    {
        // Normalize runs before the try, so its own format exceptions pass through without being
        // wrapped again.
        var normalized = HtmlFragmentNormalizer.Normalize(fragment, sourceName);
        try
        {
            using var reader = XmlReader.Create(new StringReader(normalized), FragmentSettings);
            ReadBlocks(reader, sourceName, builder);
        }
        catch (XmlException exception)
        {
            throw new LibrariesUsedFormatException(
                $"{sourceName} carries markup the page cannot read: {exception.Message}", exception);
        }
    }

    private static void ReadBlocks(XmlReader reader, string sourceName, DocumentBuilder builder)
    {
        // Stops early for a root with no content; an empty "<fragment></fragment>" also adds
        // nothing, since the loop below stops at the closing tag.
        if (reader.MoveToContent() != XmlNodeType.Element || reader.IsEmptyElement)
        {
            return;
        }

        reader.ReadStartElement(HtmlFragmentNormalizer.RootElementName);

        while (true)
        {
            // MoveToContent skips whitespace-only nodes and comments, so the non-element branch
            // sees only text, which must pass IsCollapsibleOnly or the fragment is rejected.
            var nodeType = reader.MoveToContent();
            // EndElement is the root's closing tag; None means the input has ended.
            if (nodeType == XmlNodeType.EndElement || nodeType == XmlNodeType.None)
            {
                break;
            }

            if (nodeType != XmlNodeType.Element)
            {
                if (!ParagraphAssembler.IsCollapsibleOnly(reader.Value))
                {
                    throw new LibrariesUsedFormatException(
                        $"{sourceName} carries text outside any paragraph: {Excerpt(reader.Value)}");
                }
                // Steps past the accepted text node; without this the loop would meet the same
                // node again and never end.
                reader.Read();
                continue;
            }

            switch (reader.Name)
            {
                case ListItemElement:
                    AddIndexEntry(reader, sourceName, builder);
                    break;

                case AnchorElement:
                    AddLibraryTitle(reader, sourceName, builder);
                    break;

                case ParagraphElement:
                    // Each block case relies on ReadRuns leaving the reader on the node after the
                    // element, ready for the next pass of the loop.
                    builder.AddParagraph(ReadRuns(reader, sourceName, out _));
                    break;

                case SectionHeadingElement:
                    builder.AddSectionHeading(LibrariesUsedText.Join(ReadRuns(reader, sourceName, out _)));
                    break;

                case RuleElement:
                    builder.AddRule();
                    // Skip moves past the hr and anything inside it, since a rule carries no runs.
                    reader.Skip();
                    break;

                default:
                    throw new LibrariesUsedFormatException(
                        $"{sourceName} carries an element <{reader.Name}> the page cannot draw.");
            }
        }
    }

    /// <summary>
    /// Uses the href of the first anchor inside the entry. Only a local reference with at least one
    /// character after '#' yields an anchor id: "#zlib" gives "zlib", while "#", an external link
    /// or no link gives null.
    /// </summary>
    private static void AddIndexEntry(XmlReader reader, string sourceName, DocumentBuilder builder)
    {
        var runs = ReadRuns(reader, sourceName, out var href);
        string? anchorId = null;
        if (href is not null && href.Length > 1 && href[0] == '#')
        {
            anchorId = href[1..];
        }
        builder.AddIndexEntry(LibrariesUsedText.Join(runs), anchorId);
    }

    private static void AddLibraryTitle(XmlReader reader, string sourceName, DocumentBuilder builder)
    {
        // The name attribute becomes the title's anchor id; a missing or empty name is rejected.
        var anchorId = reader.GetAttribute("name");
        if (string.IsNullOrEmpty(anchorId))
        {
            throw new LibrariesUsedFormatException(
                $"{sourceName} opens a description with an anchor that names nothing.");
        }

        builder.AddLibraryTitle(anchorId, ReadRuns(reader, sourceName, out _));
    }

    /// <summary>
    /// Turns the current element's subtree into runs: text inside any open b counts as bold, br
    /// adds a line break, span, p and a only pass their content through, and other elements are
    /// rejected. href receives the href of the first a met, including the outer element itself when
    /// it is an a.
    /// </summary>
    private static ParagraphRun[] ReadRuns(XmlReader outer, string sourceName, out string? href)
    {
        href = null;
        var assembler = new ParagraphAssembler();
        var boldDepth = 0;

        using (var inner = outer.ReadSubtree())
        {
            // The first Read places the subtree reader on the outer element, so that element's own
            // href is checked before its children.
            inner.Read();
            CaptureHref(inner, ref href);

            while (inner.Read())
            {
                switch (inner.NodeType)
                {
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        // boldDepth counts open b elements, so in "<b><b>x</b>y</b>" the y stays
                        // bold; an empty "<b/>" is not counted because no end tag would undo it.
                        if (boldDepth > 0)
                        {
                            assembler.AddBold(inner.Value);
                        }
                        else
                        {
                            assembler.AddText(inner.Value);
                        }
                        break;

                    case XmlNodeType.Element:
                        switch (inner.Name)
                        {
                            case BoldElement:
                                if (!inner.IsEmptyElement)
                                {
                                    boldDepth++;
                                }
                                break;

                            case LineBreakElement:
                                assembler.AddLineBreak();
                                break;

                            case SpanElement:
                            case ParagraphElement:
                                CaptureHref(inner, ref href);
                                break;

                            case AnchorElement:
                                CaptureHref(inner, ref href);
                                break;

                            default:
                                throw new LibrariesUsedFormatException(
                                    $"{sourceName} carries an element <{inner.Name}> inside a paragraph that the page cannot draw.");
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (string.Equals(inner.Name, BoldElement, StringComparison.Ordinal))
                        {
                            boldDepth--;
                        }
                        break;
                }
            }
        }

        // Once the subtree reader is disposed, the outer reader sits on the element's end tag or
        // on the empty element; this Read steps past it so ReadBlocks sees the next block.
        outer.Read();
        return assembler.Build();
    }

    private static void CaptureHref(XmlReader reader, ref string? href)
    {
        if (href is null && string.Equals(reader.Name, AnchorElement, StringComparison.Ordinal))
        {
            href = reader.GetAttribute("href");
        }
    }

    /// <summary>
    /// Keeps error messages short: the text is trimmed and, if longer than 60 characters, cut to 60
    /// and followed by "...".
    /// </summary>
    private static string Excerpt(string text)
    {
        var trimmed = text.Trim();
        return trimmed.Length <= 60 ? trimmed : trimmed[..60] + "...";
    }
}
