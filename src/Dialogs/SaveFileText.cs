using System.Collections.Generic;

namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Everything a save-file picker needs to know about the one it is opening: its
/// title, the file types it will be offered, the suggested file name and the
/// default extension. Held by value, for the reason
/// <see cref="OpenFileText"/> gives.
/// </summary>
public sealed record SaveFileText(
    string Title,
    IReadOnlyList<FileType> FileTypes,
    string SuggestedFileName,
    string DefaultExtension);
