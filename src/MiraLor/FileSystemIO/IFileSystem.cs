namespace MiraLor.FileSystemIO;

/// <summary>
/// The file system's paths, folders and files.
/// </summary>
public interface IFileSystem
{
    /// <summary>Joins a folder and a name into one path.</summary>
    string Combine(string folder, string name);

    /// <summary>The folder that holds <paramref name="path"/>.</summary>
    string GetDirectoryPath(string? path);

    /// <summary>The name with every character the file system refuses in a name replaced by an underscore.</summary>
    string GetValidFileName(string name);

    /// <summary>Creates a new, empty folder for temporary files, under a name no folder holds yet.</summary>
    string CreateTempDirectory();

    /// <summary>Copies a file to a path that holds no file yet.</summary>
    void CopyFile(string sourcePath, string destinationPath);

    /// <summary>Deletes a folder with everything in it.</summary>
    Task DeleteDirectoryAsync(string path);
}
