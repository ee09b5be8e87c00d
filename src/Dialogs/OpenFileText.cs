using System.Collections.Generic;

namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Everything an open-file picker needs to know about the one it is opening:
/// its title, the file types it will be offered, which of them is the default,
/// and the folder it starts in. Held by value so that it can be compared.
/// </summary>
public sealed record OpenFileText(
    string Title,
    IReadOnlyList<FileType> FileTypes,
    int DefaultFileType = 0,
    string? Folder = null);
