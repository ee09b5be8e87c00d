/*
 * Turns each kind of FileKey into an XML element whose name tells the kind and whose attributes
 * hold its fields, and turns such an element back into the key. Write and Read must use the same
 * element and attribute names, or saved keys no longer read back.
 */
using System.Xml.Linq;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>
/// Writes a <see cref="FileKey"/> as an XML element and reads it back.
/// </summary>
internal static class FileKeyXml
{
    /// <summary>
    /// A key of any other FileKey type throws ArgumentException. For example, CloudFileKey("a",
    /// "b", "k") becomes a CloudFile element with Account "a", FileAccount "b" and Key "k", and no
    /// Version.
    /// </summary>
    internal static XElement Write(FileKey key) => key switch
    {
        LocalFileKey local => new XElement("LocalFile", new XAttribute("Path", local.FilePath)),
        NewFileKey created => new XElement("NewFile", new XAttribute("Name", created.FileName)),
        CloudFileKey cloud => new XElement(
            "CloudFile",
            new XAttribute("Account", cloud.Account),
            new XAttribute("FileAccount", cloud.FileId.Account),
            new XAttribute("Key", cloud.FileId.FileKey),
            // A null attribute is left out of the element.
            cloud.Version is null ? null : new XAttribute("Version", cloud.Version)),
        SharedLinkKey link => new XElement(
            "SharedLink",
            new XAttribute("FileAccount", link.FileId.Account),
            new XAttribute("Key", link.FileId.FileKey)),
        _ => throw new ArgumentException($"A {key.GetType().Name} cannot be written.", nameof(key))
    };

    /// <summary>
    /// Picks the kind by the local name, so a namespace on the element is ignored. A missing
    /// Version attribute reads back as a null Version.
    /// </summary>
    internal static FileKey Read(XElement element) => element.Name.LocalName switch
    {
        "LocalFile" => new LocalFileKey(Value(element, "Path")),
        "NewFile" => new NewFileKey(Value(element, "Name")),
        "CloudFile" => new CloudFileKey(Value(element, "Account"), Value(element, "FileAccount"), Value(element, "Key"))
        {
            Version = (string?)element.Attribute("Version")
        },
        "SharedLink" => new SharedLinkKey(new CloudFileId(Value(element, "FileAccount"), Value(element, "Key"))),
        _ => throw new FormatException($"'{element.Name}' names no kind of document.")
    };

    /// <summary>
    /// A required attribute that is missing throws FormatException naming the element and the
    /// attribute. An empty value is accepted as it is.
    /// </summary>
    private static string Value(XElement element, string name) =>
        (string?)element.Attribute(name) ?? throw new FormatException($"'{element.Name}' has no {name}.");
}
