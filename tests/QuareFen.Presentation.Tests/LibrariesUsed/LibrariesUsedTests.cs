/*
 * Reads notice XML sources into the Libraries Used page model, then checks both the page it builds
 * and the errors it raises. The first test reads two sources together and flattens the view
 * model's items with Describe into strings. That lets one assertion check the order, the decoded
 * text and the anchor lookup. The theory reads one bad source at a time and checks the exception
 * message.
 */
using System.Text;
using QuareFen.Presentation.LibrariesUsed;

namespace QuareFen.Presentation.Tests.LibrariesUsed;

public sealed class LibrariesUsedTests
{
    [Fact]
    public void ThePageListsTheSectionsThenTheDescriptionsTheIndexPointsTo()
    {
        // These Descriptions hold an entity, a doubled space, a line break and bold text, so the
        // expected paragraph shows each one decoded: &nbsp; becomes U+00A0 in the title, &copy;
        // becomes ©, the two spaces fold into one, and the runs split at <br> and <b>.
        var editor = Source("Editor", """
            <Libraries>
              <LibrariesUsed><![CDATA[<li><a href="#zlib">zlib</a></li>]]></LibrariesUsed>
              <Descriptions><![CDATA[<a name="zlib">zlib&nbsp;1.3</a><p>Copyright &copy; the  authors,<br>
                <b>all</b> rights reserved.</p>]]></Descriptions>
            </Libraries>
            """);
        var viewer = Source("Viewer", """
            <Libraries>
              <OptionalNotices><![CDATA[<p>Fonts are optional.</p>]]></OptionalNotices>
              <Descriptions><![CDATA[<hr><a name="fonts">Fonts</a>]]></Descriptions>
            </Libraries>
            """);

        // In the expected order the headings and index come first, then the optional notice, then
        // the descriptions, with a rule before each title; the zlib title lands at 6 and the Fonts
        // title at 9.
        var page = new LibrariesUsedViewModel(LibrariesUsedReader.Read([editor, viewer]));

        Assert.Equal(
            ["Libraries Used", "zlib -> zlib", "Third-Party Software Licenses", "Optional Notices", "Fonts are optional.",
             "rule", "title zlib\u00A01.3", "Copyright © the authors,|\n|all| rights reserved.", "rule", "title Fonts"],
            page.Items.Select(Describe));
        // An index entry's anchor resolves to its title's position, and a name that has no anchor
        // gives -1.
        Assert.Equal(6, page.IndexOfAnchor(((IndexEntryItem)page.Items[1]).AnchorId));
        Assert.Equal(9, page.IndexOfAnchor("fonts"));
        Assert.Equal(-1, page.IndexOfAnchor("absent"));
    }

    /// <summary>
    /// Each case is a file the reader must refuse: a wrong root, an unknown element, a repeated
    /// section, an unsupported entity or tag, text outside a paragraph, an anchor without a name,
    /// or HTML that cannot be read.
    /// </summary>
    [Theory]
    [InlineData("<Notices />", "does not open with")]
    [InlineData("<Libraries><Licenses /></Libraries>", "<Licenses>")]
    [InlineData("<Libraries><Descriptions /><Descriptions /></Libraries>", "more than one <Descriptions>")]
    [InlineData("<Libraries><Descriptions>&amp;reg;</Descriptions></Libraries>", "&reg;")]
    [InlineData("<Libraries><Descriptions>&lt;table/&gt;</Descriptions></Libraries>", "<table>")]
    [InlineData("<Libraries><Descriptions>&lt;p&gt;&lt;i&gt;x&lt;/i&gt;&lt;/p&gt;</Descriptions></Libraries>", "<i>")]
    [InlineData("<Libraries><Descriptions>loose</Descriptions></Libraries>", "outside any paragraph")]
    [InlineData("<Libraries><Descriptions>&lt;a&gt;x&lt;/a&gt;</Descriptions></Libraries>", "names nothing")]
    [InlineData("<Libraries><Descriptions>&lt;p&gt;x</Descriptions></Libraries>", "cannot read")]
    public void ANoticeFileThePageCannotShowFailsNamingItsSource(string xml, string reason)
    {
        var error = Assert.Throws<LibrariesUsedFormatException>(() => LibrariesUsedReader.Read([Source("Bad", xml)]));

        Assert.StartsWith("Bad ", error.Message);
        Assert.Contains(reason, error.Message);
    }

    /// <summary>
    /// Wraps the XML as UTF-8 in a memory stream under the name that error messages must begin
    /// with.
    /// </summary>
    private static NoticeSource Source(string name, string xml) => new(new MemoryStream(Encoding.UTF8.GetBytes(xml)), name);

    /// <summary>
    /// An unmatched item such as a rule reads as "rule", and any run that is neither text nor bold
    /// reads as a newline; a paragraph's runs are joined with "|".
    /// </summary>
    private static string Describe(PageItem item) => item switch
    {
        SectionHeadingItem heading => heading.Text,
        IndexEntryItem entry => $"{entry.Label} -> {entry.AnchorId}",
        LibraryTitleItem title => "title " + title.Text,
        ParagraphItem paragraph => string.Join("|", paragraph.Runs.Select(run => run switch
        {
            TextRun text => text.Text,
            BoldRun bold => bold.Text,
            _ => "\n",
        })),
        _ => "rule",
    };
}
