using System.Diagnostics.CodeAnalysis;
using QuareFen.MSConnect.Data;

namespace QuareFen.Monetization.Premium;

/// <summary>
/// The edition's access state as the licence and billing service knows it, and its changes.
/// </summary>
public interface IPremiumState
{
    /// <summary>Raised after the state changed, with the snapshots before and after.</summary>
    event EventHandler<PremiumStateChangedEventArgs> Changed;

    /// <summary>Full edition access.</summary>
    bool IsPremium { get; }

    /// <summary>No full access.</summary>
    bool IsFree { get; }

    /// <summary>Whether any product grants a Premium feature.</summary>
    bool HasAnyProductPremiumFeature { get; }

    /// <summary>Whether the access is the Ultimate edition.</summary>
    bool IsUltimate { get; }

    /// <summary>Whether a one-off edition is applied.</summary>
    bool IsOneOff { get; }

    /// <summary>Whether a one-off edition was applied before.</summary>
    bool IsPreviousOneOff { get; }

    /// <summary>The one-off edition applied before.</summary>
    string PreviousOneOffEdition { get; }

    /// <summary>The applied one-off edition.</summary>
    string OneOffEdition { get; }

    /// <summary>The edition access has expired.</summary>
    bool IsPremiumExpired { get; }

    /// <summary>A device limit is in effect.</summary>
    bool IsRestrictedByDeviceLimit { get; }

    /// <summary>Conversion of PDF documents.</summary>
    bool IsPdfConvertSupported { get; }

    /// <summary>Conversion of documents to PDF.</summary>
    bool IsConvertDocumentsToPdfSupported { get; }

    /// <summary>Conversions done by the paid engines.</summary>
    bool IsPaidEnginesPdfConvertSupported { get; }

    /// <summary>The suite's own PDF functions.</summary>
    bool IsOfficeSuitePdfSupported { get; }

    /// <summary>Editing of PDF documents.</summary>
    bool IsPdfEditingSupported { get; }

    /// <summary>Editing of AcroForms.</summary>
    bool IsEditFormsPdfSupported { get; }

    /// <summary>Conversion of Apple iWork files.</summary>
    bool IsAppleiWorkFileConvertSupported { get; }

    /// <summary>Whether the access covers the iOS platform.</summary>
    bool IsIOSSupported { get; }

    /// <summary>Translation.</summary>
    bool IsTranslationSupported { get; }

    /// <summary>The AI assistant tools.</summary>
    bool IsAIAssistantSupported { get; }

    /// <summary>Whether the access covers the Android platform.</summary>
    bool IsAndroidSupported { get; }

    /// <summary>The storage size the access grants.</summary>
    long StorageSize { get; }

    /// <summary>A trial is active.</summary>
    bool InTrial { get; }

    /// <summary>OCR.</summary>
    bool IsOCRSupported { get; }

    /// <summary>Redaction.</summary>
    bool IsRedactSupported { get; }

    /// <summary>Evrotrust signatures.</summary>
    bool IsEvrotrustSupported { get; }

    /// <summary>Export to PDF.</summary>
    bool IsExportToPdfSupported { get; }

    /// <summary>The last purchase details the account returned; null until one loads.</summary>
    IPurchaseInfo Purchase { get; }

    /// <summary>The subscriptions the account holds; empty with none.</summary>
    IEnumerable<SubscriptionData> Subscriptions { get; }

    /// <summary>The subscriptions whose device slots are all taken.</summary>
    IEnumerable<string> SubscriptionsWithFullSlots { get; }

    /// <summary>A subscription is expiring.</summary>
    bool HasExpiringSubscriptions { get; }

    /// <summary>A subscription has expired.</summary>
    bool HasExpiredSubscriptions { get; }

    /// <summary>The add-ons the account owns.</summary>
    IEnumerable<string> OwnedAddOns { get; }

    /// <summary>Whether an upgrade of the edition is offered.</summary>
    bool CanUpgrade { get; }

    /// <summary>Whether the current subscription can be upgraded.</summary>
    bool CanUpgradeSubscription { get; }

    /// <summary>The active trial is a standalone one.</summary>
    bool IsStandaloneTrial { get; }

    /// <summary>For each subscription that can be upgraded, the subscriptions it can become.</summary>
    IReadOnlyDictionary<string, IEnumerable<string>> UpgradableSubscriptionIds { get; }

    /// <summary>Whether the user is treated as not converting to a paid edition.</summary>
    bool IsNonConvertingUser();

    /// <summary>Tries to get the latest expiring subscription.</summary>
    bool TryGetLatestExpiringSubscription([NotNullWhen(true)] out ExpiringSubscriptionData? subscription);

    /// <summary>Tries to get the last expired subscription.</summary>
    bool TryGetLastExpiredSubscription([NotNullWhen(true)] out ExpiredSubscriptionData? subscription);

    /// <summary>Tries to get the standalone trial.</summary>
    bool TryGetStandaloneTrial([NotNullWhen(true)] out SubscriptionData? standaloneTrial);
}
