// Stands in for the licence and billing service that tells the edition's access state. It always
// answers unpaid: free, not premium, no trial, no one-off edition, no subscriptions, no add-ons, no
// purchase. Only a test's own call to MoveTo gives it another snapshot; no key, setting or date does.
using System.Diagnostics.CodeAnalysis;
using MiraLor.AppMode;
using QuareFen.Monetization.Premium;
using QuareFen.MSConnect.Data;

namespace QuareFen.Stubs.Monetization;

/// <summary>
/// A stand-in for the licence and billing service: answers from its current snapshot, which starts
/// unpaid and changes only through <see cref="MoveTo"/>.
/// </summary>
public sealed class UnpaidLicenceService : IApplicationMode, IPremiumState, IWinbackStatus
{
    private PremiumSnapshot state = new();

    /// <inheritdoc />
    public event EventHandler<PremiumStateChangedEventArgs>? Changed;

    /// <inheritdoc />
    public event EventHandler<ApplicationModeChangedEventArgs>? ModeChanged;

    /// <inheritdoc />
    public event EventHandler? SaveWithWatermarkChanged;

    /// <inheritdoc />
    public ViewModeService ViewMode { get; } = new();

    /// <summary>Documents saved without full access carry a watermark.</summary>
    public bool SaveWithWatermark => !this.IsPremium;

    /// <summary>
    /// For tests only: moves to <paramref name="snapshot"/>, raising <see cref="Changed"/>, then
    /// <see cref="ModeChanged"/> when the snapshot differs and <see cref="SaveWithWatermarkChanged"/>
    /// when the watermark rule's answer does.
    /// </summary>
    public void MoveTo(PremiumSnapshot snapshot)
    {
        ArgumentNullException.ThrowIfNull(snapshot);
        var old = this.state;
        this.state = snapshot;
        this.Changed?.Invoke(this, new PremiumStateChangedEventArgs(old, snapshot));
        if (old != snapshot)
            this.ModeChanged?.Invoke(this, new ApplicationModeChangedEventArgs());
        if (old.IsPremium != snapshot.IsPremium)
            this.SaveWithWatermarkChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <inheritdoc />
    public bool IsPremium => this.state.IsPremium;

    /// <inheritdoc />
    public bool IsFree => !this.state.IsPremium;

    /// <inheritdoc />
    public bool HasAnyProductPremiumFeature => this.state.HasAnyProductPremiumFeature;

    /// <inheritdoc />
    public bool IsUltimate => this.state.IsUltimate;

    /// <inheritdoc />
    public bool IsOneOff => this.state.IsOneOff;

    /// <inheritdoc />
    public bool IsPreviousOneOff => this.state.IsPreviousOneOff;

    /// <inheritdoc />
    public string PreviousOneOffEdition => string.Empty;

    /// <inheritdoc />
    public string OneOffEdition => string.Empty;

    /// <inheritdoc />
    public bool IsPremiumExpired => false;

    /// <inheritdoc />
    public bool IsRestrictedByDeviceLimit => this.state.IsRestrictedByDeviceLimit;

    /// <inheritdoc />
    public bool IsPdfConvertSupported => this.state.IsPdfConvertSupported;

    /// <inheritdoc />
    public bool IsConvertDocumentsToPdfSupported => this.state.IsConvertDocumentsToPdfSupported;

    /// <inheritdoc />
    public bool IsPaidEnginesPdfConvertSupported => this.state.IsPaidEnginesPdfConvertSupported;

    /// <inheritdoc />
    public bool IsOfficeSuitePdfSupported => this.state.IsOfficeSuitePdfSupported;

    /// <inheritdoc />
    public bool IsPdfEditingSupported => this.state.IsPdfEditingSupported;

    /// <inheritdoc />
    public bool IsEditFormsPdfSupported => this.state.IsEditFormsPdfSupported;

    /// <inheritdoc />
    public bool IsAppleiWorkFileConvertSupported => this.state.IsAppleiWorkFileConvertSupported;

    /// <inheritdoc />
    public bool IsIOSSupported => this.state.IsIOSSupported;

    /// <inheritdoc />
    public bool IsTranslationSupported => this.state.IsTranslationSupported;

    /// <inheritdoc />
    public bool IsAIAssistantSupported => this.state.IsAIAssistantSupported;

    /// <inheritdoc />
    public bool IsAndroidSupported => this.state.IsAndroidSupported;

    /// <inheritdoc />
    public long StorageSize => this.state.StorageSize;

    /// <inheritdoc />
    public bool InTrial => this.state.InTrial;

    /// <inheritdoc />
    public bool IsStandaloneTrial => this.state.IsStandaloneTrial;

    /// <inheritdoc />
    public bool IsOCRSupported => this.state.IsOCRSupported;

    /// <inheritdoc />
    public bool IsRedactSupported => this.state.IsRedactSupported;

    /// <inheritdoc />
    public bool IsEvrotrustSupported => this.state.IsEvrotrustSupported;

    /// <inheritdoc />
    public bool IsExportToPdfSupported => this.state.IsExportToPdfSupported;

    /// <inheritdoc />
    public bool CanUpgrade => this.state.CanUpgrade;

    /// <summary>No purchase: null, as no purchase details ever load here.</summary>
    public IPurchaseInfo Purchase => null!;

    /// <inheritdoc />
    public IEnumerable<SubscriptionData> Subscriptions => [];

    /// <inheritdoc />
    public IEnumerable<string> SubscriptionsWithFullSlots => [];

    /// <inheritdoc />
    public bool HasExpiringSubscriptions => false;

    /// <inheritdoc />
    public bool HasExpiredSubscriptions => false;

    /// <inheritdoc />
    public IEnumerable<string> OwnedAddOns => [];

    /// <inheritdoc />
    public bool CanUpgradeSubscription => false;

    /// <inheritdoc />
    public IReadOnlyDictionary<string, IEnumerable<string>> UpgradableSubscriptionIds { get; } = new Dictionary<string, IEnumerable<string>>();

    /// <inheritdoc />
    public bool IsInWinback => false;

    /// <summary>The stand-in keeps no purchase history to judge conversion by: false.</summary>
    public bool IsNonConvertingUser() => false;

    /// <inheritdoc />
    public bool TryGetLatestExpiringSubscription([NotNullWhen(true)] out ExpiringSubscriptionData? subscription)
    {
        subscription = null;
        return false;
    }

    /// <inheritdoc />
    public bool TryGetLastExpiredSubscription([NotNullWhen(true)] out ExpiredSubscriptionData? subscription)
    {
        subscription = null;
        return false;
    }

    /// <inheritdoc />
    public bool TryGetStandaloneTrial([NotNullWhen(true)] out SubscriptionData? standaloneTrial)
    {
        standaloneTrial = null;
        return false;
    }
}
