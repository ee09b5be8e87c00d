/*
 * Exposes the licence and premium state of an IApplicationMode service to bindings, reading every
 * value from the service on each get rather than keeping a copy. Most members reach the service
 * through casts to IPremiumState or IWinbackStatus, so the service object must implement those
 * interfaces or the cast throws InvalidCastException. The constructor subscribes to three service
 * events. A premium state change is turned into PropertyChanged notifications for only the values
 * that differ between the old and new snapshots. A mode change is re-raised as this class's own
 * ModeChanged, and a watermark change notifies SaveWithWatermark.
 */
namespace MiraLor.AppMode;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen.MSConnect.Data;
using QuareFen.Monetization.Premium;

public class ApplicationModeViewModel : ObservableObject, IApplicationModeViewModel, IWinbackStatus
{
    /// <summary>
    /// The single source for every property and method here; set once in the constructor and never
    /// replaced.
    /// </summary>
    private readonly IApplicationMode service;

    public ApplicationModeViewModel(IApplicationMode service)
    {
        // The null check comes before service.ViewMode is read, so a null service fails with
        // ArgumentNullException rather than NullReferenceException.
        this.service = service ?? throw new ArgumentNullException(nameof(service));
        // Target-typed new: wraps the service's ViewModeService in a ViewModeViewModel, created
        // once, which raises its own notifications for the view mode flags.
        this.ViewMode = new(service.ViewMode);

        ((IPremiumState)this.service).Changed += this.ServiceChanged;
        this.service.ModeChanged += this.ServiceModeChanged;
        this.service.SaveWithWatermarkChanged += this.ServiceSaveWithWatermarkChanged;
    }

    /// <summary>
    /// Raised with this view model as sender and the service's event arguments passed through
    /// unchanged.
    /// </summary>
    public event EventHandler<ApplicationModeChangedEventArgs>? ModeChanged;

    /// <summary>
    /// Like the other forwarding properties, this reads the service's current value on every get,
    /// so a binding refreshed by PropertyChanged sees the new state.
    /// </summary>
    public bool IsPremium => ((IPremiumState)this.service).IsPremium;

    /// <summary>
    /// Has no snapshot field of its own; it is notified together with IsPremium whenever IsPremium
    /// changes.
    /// </summary>
    public bool IsFree => ((IPremiumState)this.service).IsFree;

    public bool HasAnyProductPremiumFeature => ((IPremiumState)this.service).HasAnyProductPremiumFeature;

    public bool IsUltimate => ((IPremiumState)this.service).IsUltimate;

    public bool IsOneOff => ((IPremiumState)this.service).IsOneOff;

    public bool IsPreviousOneOff => ((IPremiumState)this.service).IsPreviousOneOff;

    /// <summary>
    /// Neither edition string is notified by RaisePremiumPropertiesChanged, so bindings are not
    /// refreshed for them by this class.
    /// </summary>
    public string PreviousOneOffEdition => ((IPremiumState)this.service).PreviousOneOffEdition;

    public string OneOffEdition => ((IPremiumState)this.service).OneOffEdition;

    public bool IsPremiumExpired => ((IPremiumState)this.service).IsPremiumExpired;

    public bool IsRestrictedByDeviceLimit => ((IPremiumState)this.service).IsRestrictedByDeviceLimit;

    public ViewModeViewModel ViewMode { get; }

    /// <summary>
    /// Notified through the separate SaveWithWatermarkChanged event, not through the premium
    /// snapshots.
    /// </summary>
    public bool SaveWithWatermark => this.service.SaveWithWatermark;

    public bool IsPdfConvertSupported => ((IPremiumState)this.service).IsPdfConvertSupported;

    public bool IsConvertDocumentsToPdfSupported => ((IPremiumState)this.service).IsConvertDocumentsToPdfSupported;

    public bool IsPaidEnginesPdfConvertSupported => ((IPremiumState)this.service).IsPaidEnginesPdfConvertSupported;

    public bool IsOfficeSuitePdfSupported => ((IPremiumState)this.service).IsOfficeSuitePdfSupported;

    public bool IsPdfEditingSupported => ((IPremiumState)this.service).IsPdfEditingSupported;

    public bool IsEditFormsPdfSupported => ((IPremiumState)this.service).IsEditFormsPdfSupported;

    public bool IsAppleiWorkFileConvertSupported => ((IPremiumState)this.service).IsAppleiWorkFileConvertSupported;

    public bool IsIOSSupported => ((IPremiumState)this.service).IsIOSSupported;

    public bool IsTranslationSupported => ((IPremiumState)this.service).IsTranslationSupported;

    public bool IsAIAssistantSupported => ((IPremiumState)this.service).IsAIAssistantSupported;

    public bool IsAndroidSupported => ((IPremiumState)this.service).IsAndroidSupported;

    public long StorageSize => ((IPremiumState)this.service).StorageSize;

    public bool InTrial => ((IPremiumState)this.service).InTrial;

    public bool IsOCRSupported => ((IPremiumState)this.service).IsOCRSupported;

    public bool IsRedactSupported => ((IPremiumState)this.service).IsRedactSupported;

    public bool IsEvrotrustSupported => ((IPremiumState)this.service).IsEvrotrustSupported;

    public bool IsExportToPdfSupported => ((IPremiumState)this.service).IsExportToPdfSupported;

    /// <summary>
    /// Notified on every premium state change, whether or not the purchase differs.
    /// </summary>
    public IPurchaseInfo Purchase => ((IPremiumState)this.service).Purchase;

    /// <summary>
    /// Read through IWinbackStatus rather than IPremiumState; no handler here raises a notification
    /// for it.
    /// </summary>
    public bool IsInWinback => ((IWinbackStatus)this.service).IsInWinback;

    /// <summary>
    /// The subscription collections, the expiring and expired flags, OwnedAddOns,
    /// CanUpgradeSubscription and UpgradableSubscriptionIds get no PropertyChanged from this class,
    /// so bindings read them only when they re-query.
    /// </summary>
    public IEnumerable<SubscriptionData> Subscriptions => ((IPremiumState)this.service).Subscriptions;

    public IEnumerable<string> SubscriptionsWithFullSlots => ((IPremiumState)this.service).SubscriptionsWithFullSlots;

    public bool HasExpiringSubscriptions => ((IPremiumState)this.service).HasExpiringSubscriptions;

    public bool HasExpiredSubscriptions => ((IPremiumState)this.service).HasExpiredSubscriptions;

    public IEnumerable<string> OwnedAddOns => ((IPremiumState)this.service).OwnedAddOns;

    public bool CanUpgrade => ((IPremiumState)this.service).CanUpgrade;

    public bool CanUpgradeSubscription => ((IPremiumState)this.service).CanUpgradeSubscription;

    public bool IsStandaloneTrial => ((IPremiumState)this.service).IsStandaloneTrial;

    public IReadOnlyDictionary<string, IEnumerable<string>> UpgradableSubscriptionIds => ((IPremiumState)this.service).UpgradableSubscriptionIds;

    public bool IsNonConvertingUser()
    {
        return ((IPremiumState)this.service).IsNonConvertingUser();
    }

    /// <summary>
    /// The out value and the NotNullWhen(true) contract come straight from the service: a true
    /// result means the subscription is non-null.
    /// </summary>
    public bool TryGetLatestExpiringSubscription([NotNullWhen(true)] out ExpiringSubscriptionData? subscription)
    {
        return ((IPremiumState)this.service).TryGetLatestExpiringSubscription(out subscription);
    }

    public bool TryGetLastExpiredSubscription([NotNullWhen(true)] out ExpiredSubscriptionData? subscription)
    {
        return ((IPremiumState)this.service).TryGetLastExpiredSubscription(out subscription);
    }

    public bool TryGetStandaloneTrial([NotNullWhen(true)] out SubscriptionData? standaloneTrial)
    {
        return ((IPremiumState)this.service).TryGetStandaloneTrial(out standaloneTrial);
    }

    private void ServiceChanged(object? sender, PremiumStateChangedEventArgs e)
    {
        RaisePremiumPropertiesChanged(e.OldState, e.NewState);
    }

    /// <summary>
    /// Each snapshot value is compared on its own, and unchanged values raise nothing. For example,
    /// IsPremium going from false to true with StorageSize unchanged raises IsPremium and IsFree
    /// but not StorageSize. Purchase is raised unconditionally at the end.
    /// </summary>
    private void RaisePremiumPropertiesChanged(PremiumSnapshot oldState, PremiumSnapshot newState)
    {
        // Both names are passed because IsFree is read from the same service state and has no
        // separate snapshot comparison.
        this.RaiseIfChanged(oldState.IsPremium, newState.IsPremium, nameof(this.IsPremium), nameof(this.IsFree));
        this.RaiseIfChanged(oldState.HasAnyProductPremiumFeature, newState.HasAnyProductPremiumFeature, nameof(this.HasAnyProductPremiumFeature));
        this.RaiseIfChanged(oldState.IsUltimate, newState.IsUltimate, nameof(this.IsUltimate));

        this.RaiseIfChanged(oldState.IsOneOff, newState.IsOneOff, nameof(this.IsOneOff));
        this.RaiseIfChanged(oldState.IsPreviousOneOff, newState.IsPreviousOneOff, nameof(this.IsPreviousOneOff));

        this.RaiseIfChanged(oldState.IsRestrictedByDeviceLimit, newState.IsRestrictedByDeviceLimit, nameof(this.IsRestrictedByDeviceLimit));

        this.RaiseIfChanged(oldState.IsPdfConvertSupported, newState.IsPdfConvertSupported, nameof(this.IsPdfConvertSupported));
        this.RaiseIfChanged(oldState.IsConvertDocumentsToPdfSupported, newState.IsConvertDocumentsToPdfSupported, nameof(this.IsConvertDocumentsToPdfSupported));
        this.RaiseIfChanged(oldState.IsPaidEnginesPdfConvertSupported, newState.IsPaidEnginesPdfConvertSupported, nameof(this.IsPaidEnginesPdfConvertSupported));
        this.RaiseIfChanged(oldState.IsOfficeSuitePdfSupported, newState.IsOfficeSuitePdfSupported, nameof(this.IsOfficeSuitePdfSupported));
        this.RaiseIfChanged(oldState.IsPdfEditingSupported, newState.IsPdfEditingSupported, nameof(this.IsPdfEditingSupported));
        this.RaiseIfChanged(oldState.IsEditFormsPdfSupported, newState.IsEditFormsPdfSupported, nameof(this.IsEditFormsPdfSupported));
        this.RaiseIfChanged(oldState.IsAppleiWorkFileConvertSupported, newState.IsAppleiWorkFileConvertSupported, nameof(this.IsAppleiWorkFileConvertSupported));
        this.RaiseIfChanged(oldState.IsIOSSupported, newState.IsIOSSupported, nameof(this.IsIOSSupported));
        this.RaiseIfChanged(oldState.IsTranslationSupported, newState.IsTranslationSupported, nameof(this.IsTranslationSupported));
        this.RaiseIfChanged(oldState.IsAIAssistantSupported, newState.IsAIAssistantSupported, nameof(this.IsAIAssistantSupported));
        this.RaiseIfChanged(oldState.IsAndroidSupported, newState.IsAndroidSupported, nameof(this.IsAndroidSupported));
        // Same generic comparison as the flags, with T inferred as long, so any change in size
        // raises the notification.
        this.RaiseIfChanged(oldState.StorageSize, newState.StorageSize, nameof(this.StorageSize));
        this.RaiseIfChanged(oldState.InTrial, newState.InTrial, nameof(this.InTrial));
        this.RaiseIfChanged(oldState.IsStandaloneTrial, newState.IsStandaloneTrial, nameof(this.IsStandaloneTrial));

        this.RaiseIfChanged(oldState.IsOCRSupported, newState.IsOCRSupported, nameof(this.IsOCRSupported));
        this.RaiseIfChanged(oldState.IsRedactSupported, newState.IsRedactSupported, nameof(this.IsRedactSupported));
        this.RaiseIfChanged(oldState.IsEvrotrustSupported, newState.IsEvrotrustSupported, nameof(this.IsEvrotrustSupported));
        this.RaiseIfChanged(oldState.IsExportToPdfSupported, newState.IsExportToPdfSupported, nameof(this.IsExportToPdfSupported));

        this.RaiseIfChanged(oldState.CanUpgrade, newState.CanUpgrade, nameof(this.CanUpgrade));
        this.OnPropertyChanged(nameof(this.Purchase));
    }

    /// <summary>
    /// EqualityComparer&lt;T&gt;.Default gives value equality for bool and long without boxing. The
    /// params array lets one change raise several property names, in the order given.
    /// </summary>
    private void RaiseIfChanged<T>(T oldValue, T newValue, params string[] propertyNames)
    {
        if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
        {
            foreach (var propertyName in propertyNames)
            {
                this.OnPropertyChanged(propertyName);
            }
        }
    }

    private void ServiceModeChanged(object? sender, ApplicationModeChangedEventArgs e)
    {
        // The null-conditional invoke skips the call when nothing is subscribed.
        this.ModeChanged?.Invoke(this, e);
    }

    private void ServiceSaveWithWatermarkChanged(object? sender, EventArgs e)
    {
        // The event carries no value, so only the name is raised and bindings re-read
        // SaveWithWatermark from the service.
        this.OnPropertyChanged(nameof(this.SaveWithWatermark));
    }
}
