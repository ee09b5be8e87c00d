namespace QuareFen.Localization.Resources;

/// <summary>
/// The application's strings that are shown to the user.
/// </summary>
public static class InternationalStrings
{
    /// <summary>The root of a cloud path.</summary>
    public static string CloudName => "Cloud Drives";
}
