/*
 * Checks how the application-mode view model mirrors the licence service: a new premium snapshot
 * makes it announce only the properties whose values differ, plus Purchase every time, and it
 * re-raises the service's ModeChanged with itself as sender. A separate view-mode object
 * re-announces its flags whenever the service's view mode changes. Announced is shared with the
 * functionality-support tests.
 */
using MiraLor.AppMode;
using QuareFen.Monetization.Premium;
using QuareFen.MSConnect.Data;
using QuareFen.Stubs.Monetization;

namespace QuareFen.Presentation.Tests.AppMode;

public sealed class ApplicationModeTests
{
    /// <summary>The names of the properties <paramref name="source"/> announces from now on.</summary>
    internal static List<string?> Announced(System.ComponentModel.INotifyPropertyChanged source)
    {
        // Names are collected in raise order and nulls are kept, so callers can assert the exact
        // sequence with Assert.Equal.
        var names = new List<string?>();
        source.PropertyChanged += (_, e) => names.Add(e.PropertyName);
        return names;
    }

    [Fact]
    public void APremiumChangeAnnouncesWhatDiffersAndPassesTheModeChangeOn()
    {
        // The unpaid service starts free with a watermark, as the assertions below confirm before
        // any change.
        var service = new UnpaidLicenceService();
        var viewModel = new ApplicationModeViewModel(service);
        var announced = Announced(viewModel);
        ApplicationModeChangedEventArgs? serviceArgs = null;
        service.ModeChanged += (_, e) => serviceArgs = e;
        (object? Sender, ApplicationModeChangedEventArgs Args)? passedOn = null;
        viewModel.ModeChanged += (s, e) => passedOn = (s, e);
        Assert.True(viewModel.IsFree);
        Assert.True(viewModel.SaveWithWatermark);

        service.MoveTo(new PremiumSnapshot { IsPremium = true, IsOCRSupported = true, StorageSize = 10 });

        // Purchase is announced along with the five properties whose values actually changed.
        Assert.Equal(
            ["IsPremium", "IsFree", "StorageSize", "IsOCRSupported", "Purchase", "SaveWithWatermark"],
            announced);
        Assert.True(viewModel.IsPremium);
        Assert.False(viewModel.IsFree);
        Assert.True(viewModel.IsOCRSupported);
        Assert.Equal(10, viewModel.StorageSize);
        Assert.False(viewModel.SaveWithWatermark);
        Assert.NotNull(passedOn);
        Assert.Same(viewModel, passedOn.Value.Sender);
        // The forwarded event must carry the service's own args instance, not a copy.
        Assert.Same(serviceArgs, passedOn.Value.Args);
    }

    [Fact]
    public void AnUnchangedSnapshotAnnouncesOnlyThePurchase()
    {
        var service = new UnpaidLicenceService();
        var viewModel = new ApplicationModeViewModel(service);
        var announced = Announced(viewModel);
        var modeChanges = 0;
        viewModel.ModeChanged += (_, _) => modeChanges++;

        // A default snapshot matches the starting state, so nothing but Purchase is announced and
        // ModeChanged is not forwarded.
        service.MoveTo(new PremiumSnapshot());

        Assert.Equal(["Purchase"], announced);
        Assert.Equal(0, modeChanges);
    }

    [Fact]
    public void AViewModeChangeReAnnouncesAllFourFlags()
    {
        var service = new UnpaidLicenceService();
        var viewModel = new ApplicationModeViewModel(service);
        var announced = Announced(viewModel.ViewMode);

        // The change is made on the service's view mode; the view model's ViewMode must still
        // announce all four flags in this order.
        service.ViewMode.IsEditingRestricted = true;

        Assert.Equal(["IsUserViewMode", "IsViewMode", "IsEditingRestricted", "IsEditingEnabled"], announced);
        Assert.True(viewModel.ViewMode.IsViewMode);
        Assert.False(viewModel.ViewMode.IsEditingEnabled);
    }
}
