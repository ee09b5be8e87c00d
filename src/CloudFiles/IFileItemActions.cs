using CommunityToolkit.Mvvm.Input;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The commands that act on one file item.
/// </summary>
/// <remarks>
/// Each command takes the file item it acts on as its parameter.
/// </remarks>
public interface IFileItemActions
{
    IAsyncRelayCommand<FileItem> ShareCommand { get; }

    IAsyncRelayCommand<FileItem> RenameCommand { get; }

    IAsyncRelayCommand<FileItem> DeleteCommand { get; }
}
