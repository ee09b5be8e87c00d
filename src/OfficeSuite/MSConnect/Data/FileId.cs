namespace OfficeSuite.MSConnect.Data;

/// <summary>
/// Names an item of the drive: the account that owns it and its key there.
/// </summary>
public sealed class FileId
{
    /// <summary>The account that owns the item.</summary>
    public string Account { get; init; } = string.Empty;

    /// <summary>The item's key in its owner's drive.</summary>
    public string Key { get; init; } = string.Empty;

    /// <summary>The item's name, where the one who built the id knew it.</summary>
    public string Name { get; init; } = string.Empty;
}
