/*
 * Abstract view model behind the update window. CheckForUpdates can show the shared UpdateWindow
 * bound to this object. A background task then lets the derived class refresh its state and
 * fetches the latest version. ApplyUpdateInfo gets that version only when it is newer than the
 * running entry assembly; otherwise State is set to None. The Update command downloads the
 * installer into a temp folder and runs it. If that fails, it opens the download page in the
 * browser, and in either case it closes the window on the UI thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Common.Core;
using Common.Enums;
using Common.WinInterop.Logging;
using Common.Windows;

namespace Common.Updater
{
    public abstract class UpdateViewModelBase : ObservableObject
    {
        private readonly string title;
        private readonly string company;
        private readonly LatestVersionSource latestVersionSource;
        private readonly DownloadSource downloadSource;
        private UpdateWindowState state;
        private UpdateWindowState pendingState;
        private string availableVersion;
        private string whatsNewText;

        protected UpdateViewModelBase(string title, string company, LatestVersionSource latestVersionSource, DownloadSource downloadSource)
        {
            this.title = title;
            this.company = company;
            this.latestVersionSource = latestVersionSource;
            this.downloadSource = downloadSource;
            // Update is disabled while State is Updating, so a second click cannot start a
            // parallel download.
            this.UpdateCommand = new RelayCommand(parameter => this.Update(), () => this.State != UpdateWindowState.Updating);
            this.SkipCommand = new RelayCommand(parameter => this.CompareAvailableVersion());
            this.CloseCommand = new RelayCommand(parameter => this.CloseWindow());
        }

        public abstract string Title { get; }

        public abstract string DownloadUrlWithoutUtm { get; }

        public abstract string DownloadUrlUtm { get; }

        public abstract ImageSource Icon { get; }

        public UpdateSettings UpdateSettings { get; } = new UpdateSettings();

        public ICommand UpdateCommand { get; }

        public ICommand SkipCommand { get; }

        public ICommand CloseCommand { get; }

        public UpdateWindowState State
        {
            get => this.state;
            set => this.Set(ref this.state, value);
        }

        public UpdateWindowState PendingState
        {
            get => this.pendingState;
            set => this.Set(ref this.pendingState, value);
        }

        public string AvailableVersion
        {
            get => this.availableVersion;
            set => this.Set(ref this.availableVersion, value);
        }

        public string WhatsNewText
        {
            get => this.whatsNewText;
            set => this.Set(ref this.whatsNewText, value);
        }

        public void CheckForUpdates(bool showWindow)
        {
            if (showWindow)
            {
                // The window is bound before Show, so it renders this object's state from the
                // first frame.
                UpdateWindow.Current.DataContext = this;
                UpdateWindow.Current.Show();
            }

            Task.Run(() =>
            {
                this.RefreshUpdateState();
                UpdateInfo updateInfo = this.latestVersionSource.GetLatestVersion();
                // Versions compare field by field, e.g. 2.10.0 is newer than 2.9.5. A missing
                // release or a version string that does not parse falls through to State = None.
                if (updateInfo?.LatestRelease != null
                    && Version.TryParse(updateInfo.LatestRelease.Version, out Version latestVersion)
                    && latestVersion > Assembly.GetEntryAssembly().GetName().Version)
                {
                    this.ApplyUpdateInfo(updateInfo);
                    return;
                }

                this.State = UpdateWindowState.None;
            });
        }

        public void ShowUpdateWindow(UpdateWindowState pendingState)
        {
            // The requested state is stored in PendingState, and the window is always shown on
            // this path.
            this.PendingState = pendingState;
            this.CheckForUpdates(true);
        }

        public void CloseWindow()
        {
            UpdateWindow.Current.Close();
        }

        protected abstract void RefreshUpdateState();

        protected abstract void ApplyUpdateInfo(UpdateInfo updateInfo);

        protected abstract void CompareAvailableVersion();

        private void Update()
        {
            // Set on the calling thread before the task starts, which disables UpdateCommand
            // before the download begins.
            this.State = UpdateWindowState.Updating;
            Task.Run(() =>
            {
                // The installer is saved under the temp path in a subfolder for the company and
                // then one for the title.
                string installer = this.downloadSource.Download(this.DownloadUrlWithoutUtm, Path.Combine(Path.GetTempPath(), this.company, this.title));
                // Starting the installer and closing the window happen on the UI thread, because
                // UpdateWindow is a WPF window.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // If the download returned null or the installer would not start, the UTM
                    // download page is opened in the default browser instead; the window closes in
                    // both cases.
                    if (installer == null || !ProcessStarter.TryStart(new Process { StartInfo = new ProcessStartInfo(installer) }))
                    {
                        ProcessStarter.TryStart(new Process { StartInfo = new ProcessStartInfo(this.DownloadUrlUtm) { UseShellExecute = true } });
                    }

                    this.CloseWindow();
                });
            });
        }
    }
}
