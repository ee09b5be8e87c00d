namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Shows a local folder in the user's shell.
/// </summary>
public interface IFolderOpener
{
    /// <summary>
    /// Completes once the shell was asked to show the folder.
    /// </summary>
    Task OpenAsync(string folderPath);
}
