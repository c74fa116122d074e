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
            this.settings = AppSettings.Load(saver) ?? new AppSettings();
        }

        public static AppSettingsService Current => current ?? (current = new AppSettingsService(new XmlFileSettingsSaver(WorkDirectories.GetWorkPath("Settings.xml"))));

        public static string ServiceUrl { get; } = ConfigurationManager.AppSettings["UpdateServiceUrl"] ?? AppConstants.UpdateServiceUrl;

        public AppSettings Settings => this.settings;

        public static string GetHelperUrl(string action) => ServiceUrl + "/v1/" + AppConstants.ProductTag + "/" + AppConstants.PlatformName + "/helper/" + action;

        public bool Save() => this.settings.Save(this.saver);

        public int GetLaunchCount() => this.settings.ProgramRunNumber;

        public bool SetLaunchCount(int count)
        {
            bool changed = this.settings.ProgramRunNumber != count;
            this.settings.ProgramRunNumber = count;
            return changed;
        }

        public DateTime? GetLastReminderDate() => this.settings.LicenseReminderDatetime;

        public bool SetLastReminderDate(DateTime? date)
        {
            bool changed = this.settings.LicenseReminderDatetime != date;
            this.settings.LicenseReminderDatetime = date;
            return changed;
        }

        public bool GetDontShowAutoupgradePopup() => this.settings.IsDontShowAutoupgradePopup;

        public bool SetDontShowAutoupgradePopup(bool dontShow)
        {
            bool changed = this.settings.IsDontShowAutoupgradePopup != dontShow;
            this.settings.IsDontShowAutoupgradePopup = dontShow;
            return changed;
        }

        public bool SetLastUpdateCheck(DateTime? date)
        {
            bool changed = this.settings.LastUpdateCheckTime != date;
            this.settings.LastUpdateCheckTime = date;
            return changed;
        }

        public Version GetSkippedVersion() => this.settings.SkippedUpdateVersion;

        public bool SetSkippedVersion(Version version)
        {
            bool changed = this.settings.SkippedUpdateVersion != version;
            this.settings.SkippedUpdateVersion = version;
            return changed;
        }

        public bool GetAutoCheckUpdates() => this.settings.AutoUpdate;
    }
}
