/*
 * Builds the page from several notice sources. Each source is parsed once. Then, for each of three
 * fixed sections, a heading is added, followed by that section's fragment from every file in
 * source order. A rule comes next, then every file's descriptions.
 */
namespace QuareFen.Presentation.LibrariesUsed;

public static class LibrariesUsedReader
{
    /// <summary>
    /// The order of this array sets the order of the sections on the page.
    /// </summary>
    private static readonly (string Heading, LibrariesUsedField Field)[] Sections =
    {
        ("Libraries Used", LibrariesUsedField.LibrariesUsed),
        ("Third-Party Software Licenses", LibrariesUsedField.ThirdPartyLicenses),
        ("Optional Notices", LibrariesUsedField.OptionalNotices),
    };

    public static LibrariesUsedDocument Read(IReadOnlyList<NoticeSource> sources)
    {
        var files = new List<NoticeFile>(sources.Count);
        foreach (var source in sources)
        {
            files.Add(NoticeFile.Read(source.Content, source.Name));
        }

        var builder = new DocumentBuilder();

        foreach (var (heading, field) in Sections)
        {
            builder.AddSectionHeading(heading);
            foreach (var file in files)
            {
                HtmlFragmentReader.ReadInto(file.Field(field), file.SourceName, builder);
            }
        }

        // The rule separates the section lists above from the library descriptions that follow.
        builder.AddRule();

        foreach (var file in files)
        {
            HtmlFragmentReader.ReadInto(file.Descriptions, file.SourceName, builder);
        }

        return builder.Build();
    }
}
