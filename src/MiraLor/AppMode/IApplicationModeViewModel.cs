using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using QuareFen.MSConnect.Data;
using QuareFen.Monetization;

namespace MiraLor.AppMode;

/// <summary>
/// The edition access state: the access states plus a Premium-feature predicate per capability.
/// </summary>
public interface IApplicationModeViewModel : IWinbackStatus, INotifyPropertyChanged
{
    /// <summary>
    /// Raised when the access state changes. Consumers read the current values the moment this fires.
    /// </summary>
    event EventHandler<ApplicationModeChangedEventArgs> ModeChanged;

    #region Access states

    /// <summary>
    /// Full edition access; its kind comes from <see cref="ViewMode"/>.
    /// </summary>
    public bool IsPremium { get; }

    /// <summary>
    /// Whether a one-off edition is applied.
    /// </summary>
    public bool IsOneOff { get; }

    /// <summary>
    /// Whether a one-off edition was applied before.
    /// </summary>
    public bool IsPreviousOneOff { get; }

    /// <summary>
    /// The one-off edition applied before.
    /// </summary>
    public string PreviousOneOffEdition { get; }

    /// <summary>
    /// The applied one-off edition.
    /// </summary>
    public string OneOffEdition { get; }

    /// <summary>
    /// Whether any product grants a Premium feature.
    /// </summary>
    public bool HasAnyProductPremiumFeature { get; }

    /// <summary>
    /// No full access.
    /// </summary>
    public bool IsFree { get; }

    /// <summary>
    /// The edition access has expired.
    /// </summary>
    public bool IsPremiumExpired { get; }

    /// <summary>
    /// A device limit is in effect.
    /// </summary>
    public bool IsRestrictedByDeviceLimit { get; }

    #endregion

    #region Access details

    /// <summary>
    /// What each access state shows, for UI.
    /// </summary>
    public ViewModeViewModel ViewMode { get; }

    /// <summary>
    /// Whether saved documents carry a watermark.
    /// </summary>
    public bool SaveWithWatermark { get; }

    /// <summary>
    /// Conversion of PDF documents.
    /// </summary>
    public bool IsPdfConvertSupported { get; }

    /// <summary>
    /// Editing of PDF documents.
    /// </summary>
    public bool IsPdfEditingSupported { get; }

    /// <summary>
    /// Conversion of Apple iWork files.
    /// </summary>
    public bool IsAppleiWorkFileConvertSupported { get; }

    /// <summary>
    /// Whether the access covers the iOS platform.
    /// </summary>
    public bool IsIOSSupported { get; }

    /// <summary>
    /// Whether the access covers the Android platform.
    /// </summary>
    public bool IsAndroidSupported { get; }

    /// <summary>
    /// The storage size the access grants.
    /// </summary>
    public long StorageSize { get; }

    #endregion

    #region Entitlements from the account

    /// <summary>
    /// The last purchase details the account returned; null until one loads.
    /// </summary>
    public IPurchaseInfo Purchase { get; }

    /// <summary>
    /// The add-ons the account owns.
    /// </summary>
    public IEnumerable<string> OwnedAddOns { get; }

    /// <summary>
    /// The subscriptions the account holds; empty with none.
    /// </summary>
    public IEnumerable<SubscriptionData> Subscriptions { get; }

    /// <summary>
    /// The subscriptions whose device slots are all taken.
    /// </summary>
    public IEnumerable<string> SubscriptionsWithFullSlots { get; }

    /// <summary>
    /// A subscription is expiring.
    /// </summary>
    public bool HasExpiringSubscriptions { get; }

    /// <summary>
    /// A subscription has expired.
    /// </summary>
    public bool HasExpiredSubscriptions { get; }

    /// <summary>
    /// Tries to get the latest expiring subscription.
    /// </summary>
    public bool TryGetLatestExpiringSubscription([NotNullWhen(true)] out ExpiringSubscriptionData subscription);

    /// <summary>
    /// Tries to get the last expired subscription.
    /// </summary>
    public bool TryGetLastExpiredSubscription([NotNullWhen(true)] out ExpiredSubscriptionData subscription);

    /// <summary>
    /// Tries to get the standalone trial.
    /// </summary>
    public bool TryGetStandaloneTrial([NotNullWhen(true)] out SubscriptionData standaloneTrial);
    #endregion

    #region Convenience

    /// <summary>
    /// Whether the user is treated as not converting to a paid edition.
    /// </summary>
    public bool IsNonConvertingUser();

    /// <summary>
    /// Whether an upgrade of the edition is offered.
    /// </summary>
    public bool CanUpgrade { get; }

    /// <summary>
    /// Whether the access is the Ultimate edition.
    /// </summary>
    public bool IsUltimate { get; }

    /// <summary>
    /// Editing of AcroForms.
    /// </summary>
    public bool IsEditFormsPdfSupported { get; }

    /// <summary>
    /// Conversions done by the paid engines.
    /// </summary>
    public bool IsPaidEnginesPdfConvertSupported { get; }

    /// <summary>
    /// Whether the current subscription can be upgraded.
    /// </summary>
    public bool CanUpgradeSubscription { get; }

    /// <summary>
    /// Conversion of documents to PDF.
    /// </summary>
    public bool IsConvertDocumentsToPdfSupported { get; }

    /// <summary>
    /// Translation.
    /// </summary>
    public bool IsTranslationSupported { get; }

    /// <summary>
    /// The AI assistant tools.
    /// </summary>
    public bool IsAIAssistantSupported { get; }

    /// <summary>
    /// A trial is active.
    /// </summary>
    public bool InTrial { get; }

    /// <summary>
    /// OCR.
    /// </summary>
    public bool IsOCRSupported { get; }

    /// <summary>
    /// Redaction.
    /// </summary>
    public bool IsRedactSupported { get; }

    /// <summary>
    /// Evrotrust signatures.
    /// </summary>
    public bool IsEvrotrustSupported { get; }

    /// <summary>
    /// Export to PDF.
    /// </summary>
    public bool IsExportToPdfSupported { get; }
    #endregion
}
