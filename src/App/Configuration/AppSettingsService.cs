/*
 * Wraps one AppSettings object, loaded through a settings saver, and exposes get and set pairs
 * over its fields. Changes stay in memory until Save writes the whole object back through the same
 * saver. The shared Current instance reads Settings.xml in the work folder. ServiceUrl takes the
 * UpdateServiceUrl key from the app config, falls back to a built-in constant, and is the base of
 * every helper URL.
 */
using System;
using System.Configuration;
using Common.Core.Serialization;

namespace App.Configuration
{
    public class AppSettingsService
    {
        private static AppSettingsService current;
        private readonly SettingsSaverBase saver;
        private readonly AppSettings settings;

        public AppSettingsService(SettingsSaverBase saver)
        {
            this.saver = saver;
            // If Load gives null, the service starts from default values.
            this.settings = AppSettings.Load(saver) ?? new AppSettings();
        }

        /// <summary>
        /// Created on first access; later reads return the same instance and its in-memory
        /// settings.
        /// </summary>
        public static AppSettingsService Current => current ?? (current = new AppSettingsService(new XmlFileSettingsSaver(WorkDirectories.GetWorkPath("Settings.xml"))));

        /// <summary>
        /// Evaluated once, when the type is first initialized, so a later change to the config is
        /// not seen.
        /// </summary>
        public static string ServiceUrl { get; } = ConfigurationManager.AppSettings["UpdateServiceUrl"] ?? AppConstants.UpdateServiceUrl;

        public AppSettings Settings => this.settings;

        /// <summary>
        /// For action "redirect" the result is ServiceUrl, then "/v1/", the product tag, the
        /// platform name, "/helper/redirect".
        /// </summary>
        public static string GetHelperUrl(string action) => ServiceUrl + "/v1/" + AppConstants.ProductTag + "/" + AppConstants.PlatformName + "/helper/" + action;

        public bool Save() => this.settings.Save(this.saver);

        public int GetLaunchCount() => this.settings.ProgramRunNumber;

        public void SetLaunchCount(int count) => this.settings.ProgramRunNumber = count;

        public DateTime? GetLastReminderDate() => this.settings.LicenseReminderDatetime;

        public void SetLastReminderDate(DateTime? date) => this.settings.LicenseReminderDatetime = date;

        public bool GetDontShowAutoupgradePopup() => this.settings.IsDontShowAutoupgradePopup;

        public void SetDontShowAutoupgradePopup(bool dontShow) => this.settings.IsDontShowAutoupgradePopup = dontShow;

        public void SetLastUpdateCheck(DateTime? date) => this.settings.LastUpdateCheckTime = date;

        public Version GetSkippedVersion() => this.settings.SkippedUpdateVersion;

        public void SetSkippedVersion(Version version) => this.settings.SkippedUpdateVersion = version;

        public bool GetAutoCheckUpdates() => this.settings.AutoUpdate;
    }
}
