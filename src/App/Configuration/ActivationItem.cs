/*
 * Wraps the license state for the memory optimizer app: it reads the license from LicenseService,
 * copies its type and expiration into the base-class state, and decides which prompt to show. The
 * constructor subscribes to license events and does an initial refresh. Later refreshes come from
 * the activation windows. RefreshLicense feeds CheckLicenseState, which chooses between no prompt,
 * an expiry message, a throttled renewal reminder or the beta-over message. The upgrade and store
 * actions open redirect URLs tagged with the campaign id, closing the autoupgrade window first
 * where one is shown.
 */
namespace App.Configuration
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Common.Core;
    using Common.Enums;

    public class ActivationItem : ActivationBase
    {
        private readonly string title;
        private string titleBuy;
        private readonly ImageSource icon;

        public ActivationItem()
        {
            this.titleBuy = "Buy Memory Optimizer 2";
            this.title = "Memory Optimizer 2";
            // If the resource is missing, icon stays null and Icon returns null.
            if (Application.Current.TryFindResource("IconMemoryOptimizer2") is ImageSource resourceIcon)
            {
                this.icon = resourceIcon;
            }

            // Subscriptions come before the first refresh, so a change raised after construction
            // reaches the handlers. The initial state is read right after, without prompts.
            LicenseService.Current.LicenseChanged += this.OnLicenseChanged;
            LicenseService.Current.ActivationMessageReceived += this.OnActivationMessage;
            this.RefreshLicense();
        }

        public override string Title
        {
            get
            {
                return this.title;
            }
        }

        public override string TitleBuy
        {
            get
            {
                return this.titleBuy;
            }

            protected set
            {
                this.titleBuy = value;
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return this.icon;
            }
        }

        /// <summary>
        /// Reads fresh license info from the service; the overload below applies the same rules to
        /// info the caller already has.
        /// </summary>
        public bool IsLicenseValid()
        {
            var licenseInfo = LicenseService.Current.GetLicenseInfo(true);
            if (licenseInfo.LicenseType == LicenseType.Paid)
            {
                return true;
            }

            if (licenseInfo.LicenseType == LicenseType.Subscription)
            {
                // A subscription counts only while its expiration lies in the future; a missing
                // date makes it invalid.
                return licenseInfo.ExpirationDate != null
                    && licenseInfo.ExpirationDate.Value > DateTime.Now;
            }

            // Any other license type is invalid.
            return false;
        }

        public bool IsLicenseValid(LicenseInfo licenseInfo)
        {
            if (licenseInfo.LicenseType == LicenseType.Paid)
            {
                return true;
            }

            if (licenseInfo.LicenseType == LicenseType.Subscription)
            {
                return licenseInfo.ExpirationDate != null
                    && licenseInfo.ExpirationDate.Value > DateTime.Now;
            }

            return false;
        }

        public void RefreshLicense(bool showMessages = false)
        {
            // The service read and the four assignments happen under one lock on this instance, so
            // concurrent refreshes cannot interleave them.
            lock (this)
            {
                var licenseInfo = LicenseService.Current.GetLicenseInfo(true);
                this.LicenseType = licenseInfo.LicenseType;
                this.ExpirationDateTime = licenseInfo.ExpirationDate;
                this.ExpirationVersion = licenseInfo.ExpirationVersion;
                // The ref parameter receives the info just read; CheckLicenseState uses it for the
                // expiration date and this.LicenseType for the type.
                this.CheckLicenseState(ref licenseInfo, showMessages);
            }
        }

        /// <summary>
        /// Only the expired and beta-over paths depend on showMessages; the renewal reminder is
        /// throttled by ShouldRemind instead.
        /// </summary>
        private void CheckLicenseState(ref LicenseInfo licenseInfo, bool showMessages)
        {
            // Paid
            if (this.LicenseType == LicenseType.Paid)
            {
                return;
            }

            // Subscription
            if (this.LicenseType == LicenseType.Subscription)
            {
                // Expired
                if (licenseInfo.ExpirationDate != null)
                {
                    if (DateTime.Now > licenseInfo.ExpirationDate.Value)
                    {
                        if (showMessages)
                        {
                            this.ShowSubscriptionExpired();
                        }

                        return;
                    }

                    // Remind seven days before expiration
                    if (licenseInfo.ExpirationDate.Value - DateTime.Now < TimeSpan.FromDays(8))
                    {
                        if (ShouldRemind())
                        {
                            this.ShowSubscriptionReminder((licenseInfo.ExpirationDate.Value - DateTime.Now).TotalDays);
                        }

                        return;
                    }

                    // Done
                    if (licenseInfo.ExpirationDate.Value - DateTime.Now > TimeSpan.Zero)
                    {
                        return;
                    }
                }
            }

            // None 
            if (showMessages)
            {
                this.ShowBetaOverMessage();
            }
        }

        public override void ShowActivationWindow()
        {
            this.ActivationWindowState = ActivationWindowState.Enabled;
            MemOptimizerPro.Windows.ActivationWindow.Current.ShowActivated = true;
            // ShowDialog blocks until the window closes, so the refresh below sees any license
            // activated in it.
            MemOptimizerPro.Windows.ActivationWindow.Current.ShowDialog();
            this.RefreshLicense();
        }

        public override void ShowActivationWindow(string licenseKey)
        {
            this.ActivationWindowState = ActivationWindowState.Enabled;
            MemOptimizerPro.Windows.ActivationWindow.Current.ShowActivated = true;
            MemOptimizerPro.Windows.ActivationWindow.Current.ActivateWithKey(licenseKey);
            this.RefreshLicense();
        }

        protected override void ActivateLicense(string licenseKey)
        {
            // activation canceled
            if (string.IsNullOrEmpty(licenseKey))
            {
                // Queued on the UI thread asynchronously rather than set directly; the
                // null-conditional skips it when there is no dispatcher.
                Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Normal, new Action(() => this.ActivationWindowState = ActivationWindowState.Enabled));
                return;
            }

            // activation success
            this.ActivationWindowState = ActivationWindowState.Done;
            LicenseService.Current.ActivateKey(licenseKey, null);
        }

        /// <summary>
        /// Throttles reminders to one per two hours and records each reminder it allows. Example:
        /// last reminder at 10:00, now 11:30: 09:30 &lt;= 10:00, so false. At 12:30: 10:30 &gt;
        /// 10:00, so it saves 12:30 and returns true.
        /// </summary>
        private static bool ShouldRemind()
        {
            var lastReminderDate = AppSettingsService.Current.GetLastReminderDate();

            // Remind 2+ hours later
            if (lastReminderDate != null && DateTime.Now.Subtract(TimeSpan.FromHours(2)) <= lastReminderDate)
            {
                return false;
            }

            AppSettingsService.Current.SetLastReminderDate(DateTime.Now);
            AppSettingsService.Current.Save();
            return true;
        }

        protected override void ShowSubscriptionWindow()
        {
            new Common.Windows.SubscriptionWindow(this).ShowDialog();
        }

        public void ShowBetaOverMessage()
        {
            // These texts are set before the window opens so its bindings pick them up.
            this.TextHeader = "Thanks for installing " + Title + "!";
            this.TextDescription = "You've already successfully installed " + Title + "! The beta is over.\n" +
                                   "Buy a license to optimize your memory and unlock restriction-free use.";
            this.ShowSubscriptionWindow();
        }

        public override void ShowUpgradeOptions()
        {
            // Licensed users (paid or subscription) get the autoupgrade popup; everyone else gets
            // the update window in its New state.
            if (this.LicenseType == LicenseType.Paid || this.LicenseType == LicenseType.Subscription)
            {
                this.ShowAutoupgradePopup(AutoupgradePopupState.ActivatedSubscriptionExpired);
                return;
            }

            OptimizerViewModel.Current.UpdateVm.ShowUpdateWindow(UpdateWindowState.New);
        }

        protected override void ShowAutoupgradePopup(AutoupgradePopupState popupState)
        {
            // State and the stored don't-show flag are set before the dispatch, so the window sees
            // them when its DataContext is bound.
            this.AutoupgradeState = popupState;
            this.IsDontShowAutoupgradePopup = AppSettingsService.Current.GetDontShowAutoupgradePopup();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                Common.Windows.AutoupgradeWindow.Current.DataContext = this;
                Common.Windows.AutoupgradeWindow.Current.ShowDialog();
            }));
        }

        protected override void CloseAutoupgradeWindow()
        {
            Common.Windows.AutoupgradeWindow.Current.Close();
            // Saves whatever the popup's don't-show checkbox holds once the window is closed.
            AppSettingsService.Current.SetDontShowAutoupgradePopup(this.IsDontShowAutoupgradePopup);
            AppSettingsService.Current.Save();
        }

        protected override void OpenUpgradeLink()
        {
            this.CloseAutoupgradeWindow();
            this.OpenUrl(RedirectUrlBuilder.BuildRedirectUrl("mo2-ul-upgrade", GetCampaignId()));
        }

        protected override void OpenSubManagerLink()
        {
            this.CloseAutoupgradeWindow();
            this.OpenUrl(RedirectUrlBuilder.BuildRedirectUrl("submanager", GetCampaignId()));
        }

        protected override void OpenStoreLink()
        {
            this.OpenUrl(RedirectUrlBuilder.BuildRedirectUrl("store", GetCampaignId()));
        }
    }
}
