/*
 * Abstract view model for license activation screens: it exposes bindable license state, while
 * derived classes supply the command actions. ActivateCommand runs the derived ActivateLicense on
 * a thread pool task and is enabled only while ActivationWindowState is Enabled. OnLicenseChanged
 * and OnActivationMessage have the handler signatures of LicenseService's two events. The first
 * copies the license fields and clears any message; the second shows a message and re-enables
 * activation. The subscription helpers fill the header and description texts before asking the
 * derived class to show its window.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using Common.Enums;
using Common.WinInterop.Logging;

namespace Common.Core
{
    public abstract class ActivationBase : ObservableObject
    {
        private LicenseType licenseType;
        private DateTime? expirationDateTime;
        private string expirationVersion;
        private ActivationWindowState activationWindowState;
        private string textHeader;
        private string textDescription;
        private AutoupgradePopupState autoupgradeState;
        private bool isDontShowAutoupgradePopup;
        private string activationMessage;

        protected ActivationBase()
        {
            // The key arrives as object, and anything other than a string reaches ActivateLicense
            // as null. The work runs off the UI thread. CanExecute is re-queried through
            // CommandManager, so the command turns off once the state leaves Enabled.
            this.ActivateCommand = new RelayCommand(key => Task.Run(() => this.ActivateLicense(key as string)), () => this.ActivationWindowState == ActivationWindowState.Enabled);
            this.StoreCommand = new RelayCommand(parameter => this.OpenStoreLink());
            this.UpgradeCommand = new RelayCommand(parameter => this.OpenUpgradeLink());
            this.SubManagerCommand = new RelayCommand(parameter => this.OpenSubManagerLink());
            this.CloseAutoupgradeCommand = new RelayCommand(parameter => this.CloseAutoupgradeWindow());
        }

        public abstract string Title { get; }

        public abstract string TitleBuy { get; protected set; }

        public abstract ImageSource Icon { get; }

        public ICommand ActivateCommand { get; }

        public ICommand StoreCommand { get; }

        public ICommand UpgradeCommand { get; }

        public ICommand SubManagerCommand { get; }

        public ICommand CloseAutoupgradeCommand { get; }

        public LicenseType LicenseType
        {
            get => this.licenseType;
            set => this.Set(ref this.licenseType, value);
        }

        public DateTime? ExpirationDateTime
        {
            get => this.expirationDateTime;
            set => this.Set(ref this.expirationDateTime, value);
        }

        public string ExpirationVersion
        {
            get => this.expirationVersion;
            set => this.Set(ref this.expirationVersion, value);
        }

        public ActivationWindowState ActivationWindowState
        {
            get => this.activationWindowState;
            set => this.Set(ref this.activationWindowState, value);
        }

        public string TextHeader
        {
            get => this.textHeader;
            set => this.Set(ref this.textHeader, value);
        }

        public string TextDescription
        {
            get => this.textDescription;
            set => this.Set(ref this.textDescription, value);
        }

        public AutoupgradePopupState AutoupgradeState
        {
            get => this.autoupgradeState;
            set => this.Set(ref this.autoupgradeState, value);
        }

        public bool IsDontShowAutoupgradePopup
        {
            get => this.isDontShowAutoupgradePopup;
            set => this.Set(ref this.isDontShowAutoupgradePopup, value);
        }

        public string ActivationMessage
        {
            get => this.activationMessage;
            set => this.Set(ref this.activationMessage, value);
        }

        public abstract void ShowActivationWindow();

        public abstract void ShowActivationWindow(string licenseKey);

        public abstract void ShowUpgradeOptions();

        /// <summary>
        /// Uses the enum's numeric value: None gives 0, Paid 1 and Subscription 2.
        /// </summary>
        public int GetCampaignId() => (int)this.LicenseType;

        public void ShowSubscriptionExpired()
        {
            this.TextHeader = "Your " + this.Title + " subscription has expired";
            this.TextDescription = "Renew your subscription to keep optimizing your memory.";
            this.ShowSubscriptionWindow();
        }

        public void ShowSubscriptionReminder(double daysLeft)
        {
            this.TextHeader = "Your " + this.Title + " subscription expires soon";
            // Days are rounded up before formatting, e.g. 2.3 days left shows as 3 day(s); {0:0}
            // then prints the number without decimals.
            this.TextDescription = string.Format("Your subscription ends in {0:0} day(s). Renew it to keep optimizing your memory.", Math.Ceiling(daysLeft));
            this.ShowSubscriptionWindow();
        }

        public void OpenUrl(string url)
        {
            // UseShellExecute lets the shell open a web address in the default browser. A failed
            // start is caught by TryStart and not reported.
            ProcessStarter.TryStart(new Process { StartInfo = new ProcessStartInfo(url) { UseShellExecute = true } });
        }

        protected void OnLicenseChanged(object sender, LicenseInfo licenseInfo)
        {
            this.LicenseType = licenseInfo.LicenseType;
            this.ExpirationDateTime = licenseInfo.ExpirationDate;
            this.ExpirationVersion = licenseInfo.ExpirationVersion;
            // Clearing the message hides any earlier activation error once a license has been
            // accepted.
            this.ActivationMessage = null;
        }

        protected void OnActivationMessage(object sender, string message)
        {
            this.ActivationMessage = message;
            // Setting Enabled again makes ActivateCommand executable, so the user can retry after
            // an error.
            this.ActivationWindowState = ActivationWindowState.Enabled;
        }

        protected abstract void ActivateLicense(string licenseKey);

        protected abstract void ShowSubscriptionWindow();

        protected abstract void ShowAutoupgradePopup(AutoupgradePopupState popupState);

        protected abstract void CloseAutoupgradeWindow();

        protected abstract void OpenUpgradeLink();

        protected abstract void OpenSubManagerLink();

        protected abstract void OpenStoreLink();
    }
}
