namespace QuareFen.Windows.Installations;

/// <summary>
/// The operating system's record of installed products.
/// </summary>
public interface IAppInstallStateChecker
{
    /// <summary>Whether any edition of <paramref name="module"/> is installed.</summary>
    bool IsAnyProductInstalled(QuareFen.Modules.Modules module);
}
