namespace QuareFen.Windows.CommandLine;

/// <summary>
/// Builds the command lines that an editor opens a document with.
/// </summary>
public static class ArgumentsBuilder
{
    internal const string OpenSwitch = "/open=";
    internal const string RecoverNewSwitch = "/recover-new=";
    internal const string CloudFileSwitch = "/cloud-file=";
    internal const string SharedLinkSwitch = "/shared-link=";
    internal const string AccountSwitch = "/account=";
    internal const string FileAccountSwitch = "/file-account=";
    internal const string NameSwitch = "/name=";
    internal const string PreviousVersionSwitch = "/previous-version=";

    /// <summary>Opens the document saved at the path.</summary>
    public static string GetOpenLocalFileArguments(string filePath) => Switch(OpenSwitch, filePath);

    /// <summary>Recovers the new, never saved document kept under the name.</summary>
    public static string GetRecoverNewFileArguments(string fileName) => Switch(RecoverNewSwitch, fileName);

    /// <summary>
    /// Opens the drive file <paramref name="fileKey"/> of <paramref name="fileAccount"/> under the
    /// signed-in <paramref name="account"/>, from <paramref name="previousVersion"/> when one is given.
    /// </summary>
    public static string GetOpenCloudFileArguments(string fileKey, string account, string name, string? previousVersion, string fileAccount)
    {
        var arguments = $"{Switch(CloudFileSwitch, fileKey)} {Switch(AccountSwitch, account)} {Switch(FileAccountSwitch, fileAccount)} {Switch(NameSwitch, name)}";
        return string.IsNullOrEmpty(previousVersion)
            ? arguments
            : $"{arguments} {Switch(PreviousVersionSwitch, previousVersion)}";
    }

    /// <summary>Opens the drive file <paramref name="fileKey"/> that <paramref name="fileAccount"/> shares by link.</summary>
    public static string GetOpenSharedLinkArguments(string fileAccount, string fileKey, string name) =>
        $"{Switch(SharedLinkSwitch, fileKey)} {Switch(FileAccountSwitch, fileAccount)} {Switch(NameSwitch, name)}";

    private static string Switch(string name, string value)
    {
        ArgumentNullException.ThrowIfNull(value);
        return name + CommandLineArguments.Quote(value);
    }
}
