/*
 * Keeps one shared activation dialog bound to the activation view model and closes it when the
 * license changes. ActivateWithKey fills the key box, runs activation, then shows the dialog
 * modally. Closing unsubscribes and clears the shared instance, so the next Current access builds
 * a fresh window.
 */
using System;
using System.Windows;
using App.Configuration;
using Common.Core;

namespace MemOptimizerPro.Windows
{
    public partial class ActivationWindow : Window
    {
        private static ActivationWindow current;

        public ActivationWindow()
        {
            this.DataContext = OptimizerViewModel.Current.Activation;
            this.InitializeComponent();
            LicenseService.Current.LicenseChanged += this.OnLicenseChanged;
        }

        public static ActivationWindow Current => current ?? (current = new ActivationWindow());

        public void ActivateWithKey(string key)
        {
            this.KeyBox.Text = key;
            // Activation runs before ShowDialog, because ShowDialog blocks until the window
            // closes.
            OptimizerViewModel.Current.Activation.ActivateCommand.Execute(key);
            this.ShowDialog();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            LicenseService.Current.LicenseChanged -= this.OnLicenseChanged;
            current = null;
        }

        private void OnLicenseChanged(object sender, LicenseInfo licenseInfo)
        {
            // Queues Close on the window's dispatcher, so it runs on the UI thread whichever
            // thread raised the event.
            this.Dispatcher.BeginInvoke(new Action(this.Close));
        }
    }
}
