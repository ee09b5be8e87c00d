namespace QuareFen.Presentation.LibrariesUsed;

/// <summary>
/// The fields of the licenses screen.
/// </summary>
/// <remarks>
/// The fields the licenses screen shows, one per section.
/// </remarks>
public enum LibrariesUsedField
{
    LibrariesUsed,
    ThirdPartyLicenses,
    OptionalNotices,
    Descriptions
}
