// Stands in for the operating system's record of installed products: it answers from the
// products it is given.
using QuareFen.Windows.Installations;
using ProductModules = QuareFen.Modules.Modules;

namespace QuareFen.Stubs;

/// <summary>
/// The installed products, as given.
/// </summary>
public sealed class InstalledProducts : IAppInstallStateChecker
{
    /// <summary>The record, with <paramref name="installed"/> installed.</summary>
    public InstalledProducts(params ProductModules[] installed)
    {
        Installed = [.. installed];
    }

    /// <summary>What is installed; installing or removing a product changes it.</summary>
    public HashSet<ProductModules> Installed { get; }

    /// <inheritdoc />
    public bool IsAnyProductInstalled(ProductModules module) => Installed.Contains(module);
}
