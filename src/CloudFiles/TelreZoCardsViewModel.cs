/*
 * Decides whether two sidebar cards show, one to download the TelreZo app and one to set it up,
 * and carries out their download, start and close commands. The Refresh methods set the shown
 * flags from ShouldShowDownloadCard and ShouldShowSetupCard, which check the installation and read
 * the shared settings. Closing a card stores the current UTC time, which NotClosedWithinAWeek
 * compares against ClosedFor on later refreshes. OfferSetupAsync shows the setup dialog; declining
 * it sets the not-now flag, and that flag is what lets the setup card appear at all.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen;
using QuareFen.Account.Authorization;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Modules;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.MessageBoxes;
using QuareFen.Windows.Installations;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.OfficeSuiteUrl;
using OfficeSuite.Settings;

namespace QuareFen.Presentation.CloudFiles;

/// <summary>The TelreZo cards of the sidebar.</summary>
/// <remarks>
/// Sidebar cards offering to download or set up the TelreZo app; each card stays hidden
/// for ClosedFor after it is closed, and every failure is logged and hides the card rather
/// than throwing.
/// </remarks>
public sealed partial class TelreZoCardsViewModel : ObservableObject
    {
        private readonly IAppInstallStateChecker installations;
        private readonly ITelreZoIntegration telreZo;
        private readonly ISharedSettingsRepository sharedSettings;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly IBrowserLauncher browser;
        private readonly IAnsweringDialog<TelreZoSetupTipViewModel, TelreZoSetupTipAnswer> setupTip;
        private readonly INotice<GenericError> genericError;
        private readonly TimeProvider timeProvider;
        private readonly ILogger logger;
        /// <summary>
        /// Passed to the download URL builder; the constructor rejects null or empty values.
        /// </summary>
        private readonly string referrer;

        // how long a card that was closed stays away
        private static readonly TimeSpan ClosedFor = TimeSpan.FromDays(7);

        /// <summary>
        /// Set only by RefreshDownloadCard and CloseDownloadCard; the private setter keeps outside
        /// code to the commands and refresh methods.
        /// </summary>
        [ObservableProperty]
        public partial bool IsDownloadCardShown { get; private set; }

        [ObservableProperty]
        public partial bool IsSetupCardShown { get; private set; }

        public TelreZoCardsViewModel(
            IAppInstallStateChecker installations,
            ITelreZoIntegration telreZo,
            ISharedSettingsRepository sharedSettings,
            IOfficeSuiteUrlBuilder urlBuilder,
            IBrowserLauncher browser,
            IAnsweringDialog<TelreZoSetupTipViewModel, TelreZoSetupTipAnswer> setupTip,
            INotice<GenericError> genericError,
            TimeProvider timeProvider,
            ILogger logger,
            string referrer)
        {
            ArgumentNullException.ThrowIfNull(installations);
            ArgumentNullException.ThrowIfNull(telreZo);
            ArgumentNullException.ThrowIfNull(sharedSettings);
            ArgumentNullException.ThrowIfNull(urlBuilder);
            ArgumentNullException.ThrowIfNull(browser);
            ArgumentNullException.ThrowIfNull(setupTip);
            ArgumentNullException.ThrowIfNull(genericError);
            ArgumentNullException.ThrowIfNull(timeProvider);
            ArgumentNullException.ThrowIfNull(logger);
            ArgumentException.ThrowIfNullOrEmpty(referrer);

            this.installations = installations;
            this.telreZo = telreZo;
            this.sharedSettings = sharedSettings;
            this.urlBuilder = urlBuilder;
            this.browser = browser;
            this.setupTip = setupTip;
            this.genericError = genericError;
            this.timeProvider = timeProvider;
            this.logger = logger;
            this.referrer = referrer;
        }

        /// <summary>
        /// Shows the card offering to download the TelreZo app, if it can be.
        /// </summary>
        public void RefreshDownloadCard()
        {
            this.IsDownloadCardShown = this.ShouldShowDownloadCard();
        }

        /// <summary>
        /// Shows the card offering to set the TelreZo app up, if it can be.
        /// </summary>
        public void RefreshSetupCard(bool accountSynced)
        {
            // The && short-circuits, so a synced account skips the install check and settings read
            // and always hides the card.
            this.IsSetupCardShown = !accountSynced && this.ShouldShowSetupCard();
        }

        /// <summary>
        /// Hides the card offering to set the TelreZo app up.
        /// </summary>
        public void HideSetupCard()
        {
            this.IsSetupCardShown = false;
        }

        /// <summary>
        /// Asks whether to set the TelreZo app up, right after signing in with an account the app does not sync.
        /// </summary>
        public async Task OfferSetupAsync()
        {
            try
            {
                if (!this.telreZo.IsTelreZoInstalled())
                {
                    return;
                }

                // Clearing the flag first makes any RefreshSetupCard call during the dialog
                // compute false. If the user chooses to set the app up, the flag stays false and
                // the card does not come back.
                this.sharedSettings.Write(settings => settings.SetupDriveNotNowSelected = false);

                this.IsSetupCardShown = false;

                // SetUpAsync catches and reports its own failures, so returning here leaves the
                // not-now flag cleared either way.
                if (await this.setupTip.ShowAsync() == TelreZoSetupTipAnswer.SetUp)
                {
                    await this.SetUpAsync();
                    return;
                }

                // Any answer other than SetUp, including dismissing the dialog, counts as not now.
                this.sharedSettings.Write(settings => settings.SetupDriveNotNowSelected = true);

                // The card reappears unless it was closed within the last seven days; for example,
                // if it was closed three days ago it stays hidden.
                this.RefreshSetupCard(accountSynced: false);
            }
            catch (Exception exc)
            {
                this.logger.LogError("The TelreZo card could not offer to set the TelreZo app up.", exc);
            }
        }

        [RelayCommand]
        private async Task DownloadAsync()
        {
            try
            {
                // A failure to build the URL or open the browser lands in the catch below, which
                // logs it and shows the generic error notice.
                this.browser.Open(this.urlBuilder.BuildDownloadTelreZoUrl(this.referrer));
            }
            catch (Exception exc)
            {
                this.logger.LogError("The TelreZo card could not open the page the TelreZo app downloads from.", exc);
                await this.genericError.ShowAsync(new GenericError());
            }
        }

        [RelayCommand]
        private void CloseDownloadCard()
        {
            // ShouldShowDownloadCard reads this time back; the card stays hidden until more than
            // ClosedFor has passed.
            this.sharedSettings.Write(
                settings => settings.DownloadDriveCardClosedDateTime = this.timeProvider.GetUtcNow().UtcDateTime);

            this.IsDownloadCardShown = false;
        }

        [RelayCommand]
        private async Task SetUpAsync()
        {
            try
            {
                await this.telreZo.StartTelreZo();
            }
            catch (Exception exc)
            {
                this.logger.LogError("The TelreZo card could not start the TelreZo app.", exc);
                await this.genericError.ShowAsync(new GenericError());
            }
        }

        [RelayCommand]
        private void CloseSetupCard()
        {
            // This is kept apart from the download card's date, so closing one card does not hide
            // the other.
            this.sharedSettings.Write(
                settings => settings.DriveCardClosedDateTime = this.timeProvider.GetUtcNow().UtcDateTime);

            this.IsSetupCardShown = false;
        }

        private bool ShouldShowDownloadCard()
        {
            try
            {
                // Any installed TelreZo product hides the download card, with no regard for the
                // closing date.
                if (this.installations.IsAnyProductInstalled(QuareFen.Modules.Modules.TelreZo))
                {
                    // The product check runs before any settings read, so an installed product
                    // hides the card even if reading the settings would fail.
                    return false;
                }

                var settings = this.sharedSettings.Read<ITelreZoSettings>();

                // A date never written is DateTime's default, far enough in the past
                // for the card to show.
                return NotClosedWithinAWeek(settings.DownloadDriveCardClosedDateTime);
            }
            catch (Exception exc)
            {
                this.logger.LogError("The TelreZo card could not tell whether to offer the TelreZo app.", exc);
                // Returning false on failure hides the card instead of letting the exception reach
                // the refresh caller.
                return false;
            }
        }

        private bool ShouldShowSetupCard()
        {
            try
            {
                if (!this.telreZo.IsTelreZoInstalled())
                {
                    return false;
                }

                var settings = this.sharedSettings.Read<ITelreZoSettings>();

                // Three conditions must all hold: the app is installed, the user has said not now
                // at least once, and the card has not been closed within ClosedFor.
                return settings.SetupDriveNotNowSelected && NotClosedWithinAWeek(settings.DriveCardClosedDateTime);
            }
            catch (Exception exc)
            {
                this.logger.LogError("The TelreZo card could not tell whether to offer to set the TelreZo app up.", exc);
                // As with the download card, a failure hides the setup card.
                return false;
            }
        }

        private bool NotClosedWithinAWeek(DateTime closed)
        {
            // The test is strictly greater. A card closed exactly seven days ago stays hidden, and
            // it shows one tick later. A stored date after the current time gives a negative
            // difference and keeps the card hidden.
            return this.timeProvider.GetUtcNow().UtcDateTime - closed > ClosedFor;
        }
    }
