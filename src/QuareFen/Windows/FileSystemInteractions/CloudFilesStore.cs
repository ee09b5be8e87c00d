using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace QuareFen.Windows.FileSystemInteractions;

/// <summary>
/// The names of the drive files and shared links opened, kept in one XML file, so that a
/// document left for recovery can be shown and reopened by its name.
/// </summary>
public sealed class CloudFilesStore
{
    private readonly object gate = new();
    private readonly string filePath;

    /// <summary>Keeps the names in the file at <paramref name="filePath"/>.</summary>
    public CloudFilesStore(string filePath)
    {
        ArgumentException.ThrowIfNullOrEmpty(filePath);
        this.filePath = filePath;
    }

    /// <summary>Records the name and the version the document was opened from, in place of any recorded.</summary>
    public void Add(FileKey fileKey, string name, string? previousVersion)
    {
        ArgumentNullException.ThrowIfNull(fileKey);
        ArgumentNullException.ThrowIfNull(name);
        lock (gate)
        {
            var root = Load();
            Find(root, fileKey)?.Remove();
            root.Add(new XElement(
                "Entry",
                new XAttribute("Name", name),
                previousVersion is null ? null : new XAttribute("PreviousVersion", previousVersion),
                FileKeyXml.Write(fileKey)));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath))!);
            root.Save(filePath);
        }
    }

    /// <summary>The name and version recorded for the document; false when none is.</summary>
    public bool TryGetCloudFile(FileKey fileKey, [MaybeNullWhen(false)] out string name, out string? previousVersion)
    {
        ArgumentNullException.ThrowIfNull(fileKey);
        XElement? entry;
        lock (gate)
        {
            entry = Find(Load(), fileKey);
        }

        name = (string?)entry?.Attribute("Name");
        previousVersion = (string?)entry?.Attribute("PreviousVersion");
        return name is not null;
    }

    private XElement Load() => File.Exists(filePath) ? XElement.Load(filePath) : new XElement("CloudFiles");

    private static XElement? Find(XElement root, FileKey fileKey) =>
        root.Elements("Entry").FirstOrDefault(entry => FileKeyXml.Read(entry.Elements().Single()).Equals(fileKey));
}
