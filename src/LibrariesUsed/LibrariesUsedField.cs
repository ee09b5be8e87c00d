namespace QuareFen.Presentation.LibrariesUsed;

/// <summary>
/// The fields of the licenses screen.
/// </summary>
public enum LibrariesUsedField
{
    /// <summary>
    /// The fields the licenses screen shows, one per section.
    /// </summary>
    LibrariesUsed,
    ThirdPartyLicenses,
    OptionalNotices,
    Descriptions
}
