namespace QuareFen.Presentation.LibrariesUsed;

using System;
using System.IO;
using System.Xml;

/// <summary>
/// One resource file of the Libraries pages, read down to the four markup-valued elements the
/// page shows.
/// </summary>
public sealed class NoticeFile
{
    private const string RootElementName = "Libraries";

    private NoticeFile(string sourceName, string librariesUsed, string thirdPartyLicenses, string optionalNotices, string descriptions)
    {
        SourceName = sourceName;
        LibrariesUsed = librariesUsed;
        ThirdPartyLicenses = thirdPartyLicenses;
        OptionalNotices = optionalNotices;
        Descriptions = descriptions;
    }

    public string SourceName { get; }

    public string LibrariesUsed { get; }

    public string ThirdPartyLicenses { get; }

    public string OptionalNotices { get; }

    public string Descriptions { get; }

    /// <summary>
    /// Any value besides the first three maps to Descriptions, including values outside the enum.
    /// </summary>
    public string Field(LibrariesUsedField field) => field switch
    {
        LibrariesUsedField.LibrariesUsed => LibrariesUsed,
        LibrariesUsedField.ThirdPartyLicenses => ThirdPartyLicenses,
        LibrariesUsedField.OptionalNotices => OptionalNotices,
        _ => Descriptions,
    };

    /// <summary>
    /// No DTD is processed and no external entity is resolved, so a notice file cannot pull in
    /// outside content. Comments and processing instructions are skipped before the element loop
    /// sees them.
    /// </summary>
    private static readonly XmlReaderSettings FileSettings = new()
    {
        DtdProcessing = DtdProcessing.Prohibit,
        XmlResolver = null,
        IgnoreComments = true,
        IgnoreProcessingInstructions = true,
    };

    /// <summary>
    /// Reads one resource file from an open stream.
    /// </summary>
    /// <exception cref="LibrariesUsedFormatException">The document does not open with
    /// <c>&lt;Libraries&gt;</c>, or carries an element this page does not show, or carries one
    /// of the four twice.</exception>
    /// <exception cref="XmlException">The document is malformed.</exception>
    /// <exception cref="IOException">The stream could not be read.</exception>
    public static NoticeFile Read(Stream stream, string sourceName)
    {
        using XmlReader reader = XmlReader.Create(stream, FileSettings);

        string? librariesUsed = null;
        string? thirdPartyLicenses = null;
        string? optionalNotices = null;
        string? descriptions = null;

        // MoveToContent skips the declaration and whitespace, so only the first real element is
        // tested against the root name, compared ordinally.
        if (reader.MoveToContent() != XmlNodeType.Element || !string.Equals(reader.Name, RootElementName, StringComparison.Ordinal))
        {
            throw new LibrariesUsedFormatException(sourceName + " does not open with a <" + RootElementName + "> element.");
        }

        // A self-closing root is a Libraries holding nothing: every field stays empty.
        if (!reader.IsEmptyElement)
        {
            // This is reached only for a root that is not self-closing, since ReadStartElement
            // alone would leave no end tag to stop at.
            reader.ReadStartElement(RootElementName);
            // The loop ends at the root's end tag. Text directly inside the root also ends it, and
            // whatever follows is not read.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                // ReadElementContentAsString consumes both tags and returns the character
                // content, decoding entities.
                string name = reader.Name;
                string value = reader.ReadElementContentAsString();

                switch (name)
                {
                    case "LibrariesUsed":
                        Assign(ref librariesUsed, value, name, sourceName);
                        break;
                    case "ThirdPartyLicenses":
                        Assign(ref thirdPartyLicenses, value, name, sourceName);
                        break;
                    case "OptionalNotices":
                        Assign(ref optionalNotices, value, name, sourceName);
                        break;
                    case "Descriptions":
                        Assign(ref descriptions, value, name, sourceName);
                        break;
                    default:
                        // A typo in a resource file fails here, while the file is read, rather
                        // than as an unexplained absent section on the page.
                        throw new LibrariesUsedFormatException(sourceName + " carries an element <" + name + "> the page does not show.");
                }
            }
        }

        // A missing element becomes an empty string, so callers never see null from any field.
        return new NoticeFile(sourceName, librariesUsed ?? string.Empty, thirdPartyLicenses ?? string.Empty, optionalNotices ?? string.Empty, descriptions ?? string.Empty);
    }

    /// <summary>
    /// Null marks a field not yet seen, which is why an element holding only an empty string still
    /// counts as present for the duplicate check.
    /// </summary>
    private static void Assign(ref string? target, string value, string name, string sourceName)
    {
        if (target is not null)
        {
            throw new LibrariesUsedFormatException(sourceName + " carries more than one <" + name + "> element.");
        }

        target = value;
    }
}
