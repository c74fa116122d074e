using System.IO;
using System.Xml.Linq;
using App.Configuration;
using Common.Enums;
using Common.Updater;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MemOptimizerPro.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Checks that ServiceUrl points at the local host, whose port AppManagerServer listens on.
        /// </summary>
        static ServiceTests()
        {
            // Under Mono, HttpUtility swaps in System.Web's configuration: read the setting before it runs.
            Assert.StartsWith("http://127.0.0.1:", AppSettingsService.ServiceUrl);
        }

        [Fact]
        public void ActivationIsRefusedWithTheServersMessage()
        {
            string message = null;
            bool licenseChanged = false;
            // The handlers go onto the shared instance and stay subscribed after the test ends.
            LicenseService.Current.ActivationMessageReceived += (sender, text) => message = text;
            LicenseService.Current.LicenseChanged += (sender, info) => licenseChanged = true;
            // The server runs only during ActivateKey. A refused key must leave no license and no
            // stored key.
            using (new AppManagerServer())
            {
                LicenseService.Current.ActivateKey("AAAA-BBBB-CCCC-DDDD", null);
            }

            Assert.Equal("This license key is not valid. Check the key or contact support.", message);
            Assert.False(licenseChanged);
            Assert.True(string.IsNullOrEmpty(AppSettingsService.Current.Settings.LastActivatedKey));
            Assert.Equal(LicenseType.None, LicenseService.Current.GetLicenseInfo(true).LicenseType);
        }

        [Fact]
        public void ActivationWithoutServerCountsTheFailedConnection()
        {
            // The count is compared with its starting value because the shared settings keep
            // counts from earlier tests.
            int before = AppSettingsService.Current.Settings.UnsuccessfulActivationConnectionsCount;
            string message = null;
            LicenseService.Current.ActivationMessageReceived += (sender, text) => message = text;

            // No server is running here, so the connection fails.
            LicenseService.Current.ActivateKey("AAAA-BBBB-CCCC-DDDD", null);

            Assert.StartsWith("Could not connect", message);
            Assert.Equal(before + 1, AppSettingsService.Current.Settings.UnsuccessfulActivationConnectionsCount);
        }

        [Fact]
        public void RedirectUrlCarriesThePathInBase64AndTheLicenseId()
        {
            Assert.Equal("https://api.vendor.example/live/app-manager/v1/mo2/win/helper/redirect/c3RvcmU%3d?license=2", RedirectUrlBuilder.BuildRedirectUrl("store", 2));
        }

        [Fact]
        public void LatestVersionComesFromTheReleaseDataFile()
        {
            // The expected values come from the same release data file, so editing that file does
            // not break the test.
            XElement release = XElement.Load(Path.Combine(AppManagerServer.FindStubsFolder(), "app-manager", "releases", "mo2-win.xml"));
            UpdateInfo info;
            using (new AppManagerServer())
            {
                info = new LatestVersionSource().GetLatestVersion();
            }

            Assert.Equal(release.Element("LatestRelease").Element("Version").Value, info.LatestRelease.Version);
            Assert.Equal(release.Element("WhatsNew").Value, info.WhatsNew);
            // After the server is gone, GetLatestVersion gives null rather than throwing.
            Assert.Null(new LatestVersionSource().GetLatestVersion());
        }
    }
}
