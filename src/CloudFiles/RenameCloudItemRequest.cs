using QuareFen.Presentation.FileNames;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The rename dialog's request: the item's current name, whether it is a folder, and the
/// validator for the new name.
/// </summary>
public sealed record RenameCloudItemRequest(string Name, bool IsFolder, INameValidation Validator);
