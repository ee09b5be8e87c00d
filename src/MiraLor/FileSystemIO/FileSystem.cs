namespace MiraLor.FileSystemIO;

/// <summary>
/// The machine's file system; temporary folders are made under the folder it is given.
/// </summary>
public sealed class FileSystem : IFileSystem
{
    private readonly string tempFolder;

    /// <summary>A file system whose temporary folders go under <paramref name="tempFolder"/>, as <see cref="Path.GetTempPath"/>.</summary>
    public FileSystem(string tempFolder)
    {
        ArgumentException.ThrowIfNullOrEmpty(tempFolder);
        this.tempFolder = tempFolder;
    }

    /// <inheritdoc />
    public string Combine(string folder, string name) => Path.Combine(folder, name);

    /// <inheritdoc />
    public string GetDirectoryPath(string? path) =>
        Path.GetDirectoryName(path) ?? throw new DirectoryNotFoundException($"'{path}' is in no folder.");

    /// <inheritdoc />
    public string GetValidFileName(string name) =>
        string.Join('_', name.Split(Path.GetInvalidFileNameChars()));

    /// <inheritdoc />
    public string CreateTempDirectory()
    {
        var path = Path.Combine(tempFolder, Path.GetRandomFileName());
        // CreateDirectory succeeds on a folder that exists, which must not be taken over.
        if (Directory.Exists(path) || File.Exists(path))
            throw new IOException($"'{path}' already exists.");
        return Directory.CreateDirectory(path).FullName;
    }

    /// <inheritdoc />
    public void CopyFile(string sourcePath, string destinationPath) =>
        File.Copy(sourcePath, destinationPath, overwrite: false);

    /// <inheritdoc />
    public Task DeleteDirectoryAsync(string path) =>
        Task.Run(() => Directory.Delete(path, recursive: true));
}
