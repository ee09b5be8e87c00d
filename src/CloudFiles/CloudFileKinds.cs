namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The kinds of cloud file a screen offers, by file extension.
/// </summary>
public sealed class CloudFileKinds
{
    private readonly string[] extensions;

    /// <summary>
    /// Private, so every instance comes from All or Of and holds only non-empty extensions.
    /// </summary>
    private CloudFileKinds(string[] extensions)
    {
        this.extensions = extensions;
    }

    /// <summary>
    /// Every kind.
    /// </summary>
    public static CloudFileKinds All { get; } = new(System.Array.Empty<string>());

    /// <summary>
    /// Builds a gate over the given extensions.
    /// </summary>
    /// <remarks>Separator included (".docx"), compared case-insensitively. An empty set yields <see cref="All"/>.</remarks>
    public static CloudFileKinds Of(System.Collections.Generic.IEnumerable<string> extensions)
    {
        System.ArgumentNullException.ThrowIfNull(extensions, nameof(extensions));
        // Copied once, so later changes to the caller's sequence do not change the gate.
        var list = System.Linq.Enumerable.ToArray(extensions);
        if (System.Linq.Enumerable.Any(list, string.IsNullOrEmpty))
        {
            throw new System.ArgumentException("An extension cannot be empty.", nameof(extensions));
        }

        // An empty list reuses the shared All instance rather than a new empty gate.
        return list.Length == 0 ? CloudFileKinds.All : new CloudFileKinds(list);
    }

    /// <summary>
    /// Gets the extensions the screen offers, separator included.
    /// </summary>
    /// <remarks>Empty for <see cref="All"/>.</remarks>
    public System.Collections.Generic.IReadOnlyList<string> Extensions => System.Array.AsReadOnly(this.extensions);

    /// <summary>
    /// Gets a value indicating whether the screen offers an entry with the given name.
    /// </summary>
    /// <remarks>Directories are always offered, so the screen can still be navigated.</remarks>
    public bool Offers(string name, bool isFolder)
    {
        System.ArgumentNullException.ThrowIfNull(name, nameof(name));
        // An empty extension list means every file is offered.
        if (isFolder || this.extensions.Length == 0)
        {
            return true;
        }

        foreach (var extension in this.extensions)
        {
            // Matches the end of the name only, so ".docx" matches "a.DOCX" but not "a.docx.bak";
            // an extension given without its dot would also match "adocx".
            if (name.EndsWith(extension, System.StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }
}
