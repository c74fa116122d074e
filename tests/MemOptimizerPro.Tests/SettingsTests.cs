/*
 * Round-trips settings through XmlFileSettingsSaver. Building a second service on the same file
 * stands in for a program restart. xUnit creates a new class instance per test, so each test gets
 * its own temporary file.
 */
using System;
using System.IO;
using App.Configuration;
using Common.Core.Serialization;
using Xunit;

namespace MemOptimizerPro.Tests
{
    public class SettingsTests
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "MemOptimizerPro.Tests." + Guid.NewGuid() + ".xml");

        [Fact]
        public void SavedValuesAreThereAfterARestart()
        {
            DateTime reminder = new DateTime(2026, 12, 1, 8, 30, 15);
            AppSettingsService settings = new AppSettingsService(new XmlFileSettingsSaver(this.path));
            settings.SetLaunchCount(7);
            settings.SetLastReminderDate(reminder);
            settings.SetDontShowAutoupgradePopup(true);
            settings.SetSkippedVersion(new Version(2, 1, 0));
            Assert.True(settings.Save());

            AppSettingsService restarted = new AppSettingsService(new XmlFileSettingsSaver(this.path));

            Assert.Equal(7, restarted.GetLaunchCount());
            Assert.Equal(reminder, restarted.GetLastReminderDate());
            Assert.True(restarted.GetDontShowAutoupgradePopup());
            Assert.Equal(new Version(2, 1, 0), restarted.GetSkippedVersion());
            // AutoUpdate is never set in this test, so it must default to true after the reload.
            Assert.True(restarted.GetAutoCheckUpdates());
        }

        [Fact]
        public void ADamagedFileGivesTheDefaultsAndIsRewritten()
        {
            // The XML is cut off. The load falls back to defaults, so the launch count reads 0,
            // not 12.
            File.WriteAllText(this.path, "<Settings><ProgramRunNumber>12");

            AppSettingsService settings = new AppSettingsService(new XmlFileSettingsSaver(this.path));

            Assert.Equal(0, settings.GetLaunchCount());
            Assert.True(settings.GetAutoCheckUpdates());
            Assert.True(settings.Save());
            // Saving replaces the damaged content with a file that loads again.
            Assert.NotNull(new XmlFileSettingsSaver(this.path).LoadSettings(typeof(AppSettings)));
        }
    }
}
