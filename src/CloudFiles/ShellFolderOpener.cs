namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// Has the operating system's shell show a folder (File Explorer, or the desktop's file manager).
/// </summary>
public sealed class ShellFolderOpener : IFolderOpener
{
    private readonly string? command;

    /// <summary>Shows folders through the shell, or through <paramref name="command"/> where one is given.</summary>
    /// <param name="command">A program run with the folder's path instead of the shell's file manager.</param>
    public ShellFolderOpener(string? command = null)
    {
        this.command = command;
    }

    /// <inheritdoc />
    public Task OpenAsync(string folderPath)
    {
        ArgumentException.ThrowIfNullOrEmpty(folderPath);
        ShellStart.Open(folderPath, command);
        return Task.CompletedTask;
    }
}
