/*
 * Checks which features each edition's functionality support offers for a premium snapshot, and
 * that any mode change re-announces every property in a fixed order. Plain support grants features
 * from the snapshot, and CanUpgrade alone turns them all on. The retail-key edition gates account,
 * sync and monetization on premium and not one-off. The one-off upsell edition hides the
 * paraphraser even when an upgrade is offered.
 */
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using QuareFen.Monetization.Premium;
using QuareFen.Stubs.Monetization;

namespace QuareFen.Presentation.Tests.AppMode;

public sealed class FunctionalitySupportTests
{
    /// <summary>
    /// The order matters: Assert.Equal compares this list against the announced names in sequence.
    /// </summary>
    private static readonly string[] AllProperties =
    [
        "SupportsAIParaphraser", "SupportsConvert", "SupportsConvertPaidEngines", "SupportsConvertDocumentsToPdf",
        "SupportsEvrotrust", "SupportsAccount", "SupportsTelreZo", "SupportsTranslate", "IsMonetizationEnabled",
        "SupportsForms", "SupportsRedact", "SupportsOCR", "SupportsExportToPdf",
    ];

    /// <summary>
    /// Account, sync and monetization are left out because an unpaid edition already offers them
    /// while every feature listed here is off.
    /// </summary>
    private static bool[] Features(IFunctionalitySupport support) =>
    [
        support.SupportsAIParaphraser, support.SupportsConvert, support.SupportsConvertPaidEngines,
        support.SupportsConvertDocumentsToPdf, support.SupportsEvrotrust, support.SupportsTranslate,
        support.SupportsForms, support.SupportsRedact, support.SupportsOCR, support.SupportsExportToPdf,
    ];

    [Fact]
    public void AnEditionOffersWhatItsModeGrantsAndRefreshesEveryPropertyOnAModeChange()
    {
        var service = new UnpaidLicenceService();
        var support = new FunctionalitySupport(service);
        var announced = ApplicationModeTests.Announced(support);
        Assert.All(Features(support), Assert.False);
        Assert.True(support.IsMonetizationEnabled && support.SupportsTelreZo && support.SupportsAccount);

        // Every property is announced, even those left unchanged, yet only OCR is granted and
        // Redact stays off.
        service.MoveTo(new PremiumSnapshot { IsPremium = true, IsOCRSupported = true });

        Assert.Equal(AllProperties, announced);
        Assert.True(support.SupportsOCR);
        Assert.False(support.SupportsRedact);
    }

    [Fact]
    public void AnOfferedUpgradeMakesEveryFeatureSupported()
    {
        var service = new UnpaidLicenceService();
        var support = new FunctionalitySupport(service);

        // CanUpgrade is the only flag set, and it is enough to make all ten features supported.
        service.MoveTo(new PremiumSnapshot { CanUpgrade = true });

        Assert.All(Features(support), Assert.True);
    }

    [Theory]
    [InlineData(true, false, true)]
    [InlineData(true, true, false)]
    [InlineData(false, false, false)]
    public void ARetailKeyEditionOffersAccountSyncAndMonetizationOnlyWhenPremiumAndNotOneOff(
        bool premium, bool oneOff, bool offered)
    {
        var service = new UnpaidLicenceService();
        var support = new KeyRequiredRetailFunctionalitySupport(service);

        service.MoveTo(new PremiumSnapshot { IsPremium = premium, IsOneOff = oneOff });

        Assert.Equal(offered, support.SupportsAccount);
        Assert.Equal(offered, support.SupportsTelreZo);
        Assert.Equal(offered, support.IsMonetizationEnabled);
    }

    [Fact]
    public void AOneOffUpsellEditionHidesTheParaphraserEvenWhenAnUpgradeIsOffered()
    {
        var service = new UnpaidLicenceService();
        var support = new OneOffUpsellFunctionalitySupport(service);

        // The assistant is both granted and upgradable, yet the paraphraser stays hidden while
        // Translate is still offered.
        service.MoveTo(new PremiumSnapshot { CanUpgrade = true, IsAIAssistantSupported = true });

        Assert.False(support.SupportsAIParaphraser);
        Assert.True(support.SupportsTranslate);
    }
}
