using System.Diagnostics;
using System.Xml.Linq;
using MiraLor.FileSystemInteractions.Recovery;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor;

/// <summary>
/// Keeps the recovery records in a folder, one XML file a record.
/// </summary>
public sealed class RecoveryFilesManager : IRecoveryFilesManager
{
    private readonly string folder;
    private readonly Func<int, bool> isProcessRunning;

    /// <summary>Keeps the records in <paramref name="folder"/>, creating it.</summary>
    /// <param name="folder">The folder of the records.</param>
    /// <param name="isProcessRunning">
    /// Whether the editor process with the given id still runs; the operating system is asked when none is given.
    /// </param>
    public RecoveryFilesManager(string folder, Func<int, bool>? isProcessRunning = null)
    {
        ArgumentException.ThrowIfNullOrEmpty(folder);
        Directory.CreateDirectory(folder);
        this.folder = folder;
        this.isProcessRunning = isProcessRunning ?? IsProcessRunning;
    }

    /// <inheritdoc />
    public IReadOnlyList<RecoverableFile> GetRecoverableFiles() => Records().Select(record => record.File).ToList();

    /// <inheritdoc />
    public void Remove(FileKey fileKey)
    {
        ArgumentNullException.ThrowIfNull(fileKey);
        foreach (var (path, _) in RecordsOf(fileKey).ToList())
        {
            File.Delete(path);
        }
    }

    /// <inheritdoc />
    public bool Contains(FileKey fileKey) => RecordsOf(fileKey).Any();

    /// <inheritdoc />
    /// <remarks>A record left by an editor that no longer runs, as after a crash, holds nothing open.</remarks>
    public bool CanSaveAs(FileKey fileKey) => !RecordsOf(fileKey).Any(record => isProcessRunning(record.File.ProcessId));

    /// <inheritdoc />
    public int GetProcessId(FileKey fileKey) =>
        RecordsOf(fileKey).Select(record => record.File.ProcessId).DefaultIfEmpty(-1).First();

    /// <summary>Writes the record, in place of any kept of the same document.</summary>
    public void Save(RecoverableFile file)
    {
        ArgumentNullException.ThrowIfNull(file);
        Remove(file.FileKey);
        var element = new XElement(
            "RecoverableFile",
            new XAttribute("ProcessId", file.ProcessId),
            file.LastAccess is { } lastAccess ? new XAttribute("LastAccess", lastAccess) : null,
            FileKeyXml.Write(file.FileKey));
        element.Save(Path.Combine(folder, $"{Guid.NewGuid():N}.xml"));
    }

    private IEnumerable<(string Path, RecoverableFile File)> RecordsOf(FileKey fileKey)
    {
        ArgumentNullException.ThrowIfNull(fileKey);
        return Records().Where(record => record.File.FileKey.Equals(fileKey));
    }

    private IEnumerable<(string Path, RecoverableFile File)> Records()
    {
        foreach (var path in Directory.EnumerateFiles(folder, "*.xml"))
        {
            var element = XElement.Load(path);
            yield return (path, new RecoverableFile(
                FileKeyXml.Read(element.Elements().Single()),
                (DateTime?)element.Attribute("LastAccess"),
                (int)element.Attribute("ProcessId")!));
        }
    }

    private static bool IsProcessRunning(int processId)
    {
        try
        {
            using var process = Process.GetProcessById(processId);
            return !process.HasExited;
        }
        catch (ArgumentException)
        {
            // No process has that id.
            return false;
        }
    }
}
