/*
 * Supplies this application's update details to UpdateViewModelBase: title, icon, a plain download
 * URL and a campaign-tagged one passed in by the caller. The overrides record each update check
 * time in app settings and marshal window state to the UI thread. ApplyUpdateInfo fills the update
 * window with the latest release and its notes. It suppresses a version the user chose to skip
 * when the window is not already open; CompareAvailableVersion records that skipped version.
 */
namespace App.Configuration
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Common.Core;
    using Common.Enums;
    using Common.Updater;
    using Common.Windows;

    public class UpdateViewModel : UpdateViewModelBase
    {
        private readonly string title;
        private readonly string downloadUrlWithoutUtm;
        private readonly string downloadUrlUtm;
        private readonly ImageSource icon;

        public UpdateViewModel(string utmDownloadUrl)
            : base("Memory Optimizer 2", "Dratedex", new LatestVersionSource(), new DownloadSource())
        {
            this.title = "Memory Optimizer 2";
            this.downloadUrlWithoutUtm = "https://dratedex.com/memoryoptimizer2/download";
            this.downloadUrlUtm = utmDownloadUrl;
            if (Application.Current.TryFindResource("IconMemoryOptimizer2") is ImageSource resourceIcon)
            {
                this.icon = resourceIcon;
            }
        }

        public override string Title
        {
            get
            {
                return this.title;
            }
        }

        public override string DownloadUrlWithoutUtm
        {
            get
            {
                return this.downloadUrlWithoutUtm;
            }
        }

        public override string DownloadUrlUtm
        {
            get
            {
                return this.downloadUrlUtm;
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return this.icon;
            }
        }

        protected override void RefreshUpdateState()
        {
            AppSettingsService.Current.SetLastUpdateCheck(DateTime.Now);
            AppSettingsService.Current.Save();
            // Invoke runs synchronously, so State is Updating on the UI thread before this method
            // returns.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.State = UpdateWindowState.Updating));
        }

        protected override void ApplyUpdateInfo(UpdateInfo updateInfo)
        {
            AppSettingsService.Current.SetLastUpdateCheck(DateTime.Now);
            AppSettingsService.Current.Save();
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The skip check applies only when the window is not already open. An open window
                // always shows the new info.
                if (!UpdateWindow.Current.IsLoaded)
                {
                    if (Version.TryParse(updateInfo.LatestRelease.Version, out var availableVersion))
                    {
                        // Example: if 2.1.0 was skipped and the latest release parses to 2.1.0,
                        // nothing is shown. An unparsable version skips this check.
                        if (availableVersion == AppSettingsService.Current.GetSkippedVersion())
                        {
                            return;
                        }
                    }
                }

                this.AvailableVersion = updateInfo.LatestRelease.Version;
                this.WhatsNewText = updateInfo.WhatsNew;
                if (this.UpdateSettings.IsUpdateShiningBranch)
                {
                    this.State = UpdateWindowState.ShiningBranch;
                }
                else
                {
                    // Uses a state set earlier through PendingState if there is one, otherwise
                    // New.
                    this.State = this.PendingState == UpdateWindowState.None ? UpdateWindowState.New : this.PendingState;
                }

                UpdateWindow.Current.DataContext = this;
                UpdateWindow.Current.Show();
            }));
        }

        /// <summary>
        /// Stores the shown version as skipped and closes the window; ApplyUpdateInfo then hides
        /// that version on later checks. Empty or unparsable versions leave settings and the window
        /// untouched.
        /// </summary>
        protected override void CompareAvailableVersion()
        {
            if (string.IsNullOrEmpty(this.AvailableVersion) || !Version.TryParse(this.AvailableVersion, out var availableVersion))
            {
                return;
            }

            AppSettingsService.Current.SetSkippedVersion(availableVersion);
            AppSettingsService.Current.Save();
            this.CloseWindow();
        }
    }
}
