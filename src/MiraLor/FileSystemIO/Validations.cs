namespace MiraLor.FileSystemIO;

/// <summary>
/// The file system's rules on names.
/// </summary>
public static class Validations
{
    /// <summary>The most characters a file name may have.</summary>
    private const int MaxNameLength = 255;

    /// <summary>Whether <paramref name="name"/>, with its extension, is short enough for a file name.</summary>
    public static bool IsNameLengthValid(string name)
    {
        ArgumentNullException.ThrowIfNull(name);
        return name.Length <= MaxNameLength;
    }
}
