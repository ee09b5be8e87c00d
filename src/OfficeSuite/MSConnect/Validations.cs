namespace OfficeSuite.MSConnect;

/// <summary>
/// The drive's rules on names.
/// </summary>
public static class Validations
{
    /// <summary>
    /// The characters the drive refuses in a name: the path separators and the characters Windows
    /// reserves in paths (control characters are refused too).
    /// </summary>
    private static readonly char[] InvalidChars = ['\\', '/', '?', '*', '"', ':', '<', '>', '|'];

    /// <summary>The name with every character the drive refuses replaced by an underscore.</summary>
    public static string ReplaceInvalidChars(string name)
    {
        ArgumentNullException.ThrowIfNull(name);
        return string.Create(name.Length, name, (chars, source) =>
        {
            for (var i = 0; i < source.Length; i++)
                chars[i] = char.IsControl(source[i]) || Array.IndexOf(InvalidChars, source[i]) >= 0 ? '_' : source[i];
        });
    }
}
