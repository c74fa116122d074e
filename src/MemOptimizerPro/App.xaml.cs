/*
 * Sets up the WPF application. On startup it records the executing assembly and its file version,
 * reads a machine-wide registry flag that decides whether anonymous analytics may be sent, and
 * creates a Google Analytics Measurement Protocol tracker. TrackMeasurement checks that flag
 * before adding and sending a measurement, so nothing is sent while tracking is off.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using Microsoft.Win32;
using GoogleAnalytics.MeasurementProtocol;

namespace MemOptimizerPro
{
    public partial class App : Application
    {
        public Assembly Assembly { get; private set; }
        public FileVersionInfo AppInfo { get; private set; }
        public GoogleAnalytics.MeasurementProtocol.Tracker GoogleTracker { get; private set; }

        public bool AllowAnalyticsTracking { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            Assembly = Assembly.GetExecutingAssembly();
            if(Assembly != null)
            {
                AppInfo = FileVersionInfo.GetVersionInfo(Assembly.Location);
            }

            InitializeAnalyticsTrackingAvailability();
            GoogleTracker = new GoogleAnalytics.MeasurementProtocol.Tracker(new GoogleAnalytics.MeasurementProtocol.Measurements.GeneralMeasurements("UA-00000000-0", "1", "SOFTWARE\\Dratedex\\MO2"));
        }

        /// <summary>
        /// Returns false both when tracking is disabled and when sending fails. Before OnStartup
        /// the flag is still false, so the unset tracker is never used.
        /// </summary>
        public bool TrackMeasurement(GoogleAnalytics.MeasurementProtocol.Measurements.IMeasurement measurement)
        {
            if (!AllowAnalyticsTracking)
            {
                return false;
            }

            GoogleTracker.AddMeasurement(measurement);
            bool result = GoogleTracker.Track();
            if (result == false)
            {
                Common.Core.Logging.Logger.Log("Application crashes track is not sent");
            }

            return result;
        }

        private void InitializeAnalyticsTrackingAvailability()
        {
            Common.Core.Logging.Logger.Log("InitializeAnalyticsTrackingAvailability called");
            // Cleared first, so a missing key, a missing value or any failure leaves tracking off.
            AllowAnalyticsTracking = false;

            try
            {
                RegistryKey subKey = Common.WinInterop.Helpers.RegistryHelper.SafeOpenSubKey(Registry.LocalMachine, "SOFTWARE\\Dratedex\\MO2", false);
                if (subKey != null)
                {
                    // Convert.ToBoolean accepts a bool or a "True"/"False" string. Any other
                    // string throws FormatException, which is caught below, so tracking stays off.
                    AllowAnalyticsTracking = Convert.ToBoolean(Common.WinInterop.Helpers.RegistryHelper.SafeGetValue(subKey, "AllowAnonymousReport"));
                }
            }
            catch (Exception e)
            {
                Common.Core.Logging.Logger.Log("InitializeAnalyticsTrackingAvailability failed : \n " + e.Message + " \n");
            }
        }
    }
}
