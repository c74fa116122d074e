/*
 * Main view model of the optimizer window, created lazily through Current and then reused. On
 * construction it builds the ActivationItem, refreshes the license and builds an UpdateViewModel
 * whose download URL carries the campaign id. The memory percentages, RAM text and optimize-button
 * state are bindable properties raising change notifications. On startup CheckStatusOnStart counts
 * the launch, configures the DevMateKit framework, then shows either upgrade options or an
 * automatic update check.
 */
namespace App.Configuration
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using Common.Core;
    using Common.Enums;
    using DevMateKit;
    using DevMateKit.DMFramework;
    using Microsoft.Win32;
    using static DevMateKit.DMFramework.DMFrameworkSettings;

    public class OptimizerViewModel : OptimizerViewModelBase
	{
		private static OptimizerViewModel current;
		private readonly UpdateViewModel updateVm;
		private readonly ActivationItem activation;
		private double percentUsed;
		private double percentCached;
		private double percentReserved;
		private double percentFree;
		private bool buttonOptimizeEnable;
		private int progressSize = 128;
		private string totalRam = "(calculating)";
		private string buttonOptimizeText = "Recover Free Memory";
		
        private OptimizerViewModel()
		{
			activation = new ActivationItem();
			Activation.RefreshLicense();
			updateVm = new UpdateViewModel(RedirectUrlBuilder.BuildRedirectUrl("memoryoptimizer2", Activation.GetCampaignId()));
		}

        /// <summary>
        /// Created on first access; later calls return the same instance.
        /// </summary>
        public static OptimizerViewModel Current => current ?? (current = new OptimizerViewModel());

        public UpdateViewModel UpdateVm => updateVm;

        public ActivationItem Activation => activation;

        public int ProgressSize
		{
			get
			{
				return progressSize;
			}
			set
			{
				// Notifies only on an actual change.
				if (progressSize == value)
				{
					return;
				}

				progressSize = value;
				base.OnPropertyChanged("ProgressSize");
			}
		}

		public string TotalRam
		{
			get
			{
				return totalRam;
			}
			set
			{
				// Null or empty input is ignored, keeping the previous text and raising no
				// notification; ButtonOptimizeText below does the same.
				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				totalRam = value;
				base.OnPropertyChanged("TotalRam");
			}
		}

		public double PercentUsed
		{
			get
			{
				return percentUsed;
			}
			set
			{
				// Unlike ProgressSize, the percentage and enable setters notify even when the
				// value is unchanged.
				percentUsed = value;
				base.OnPropertyChanged("PercentUsed");
			}
		}

		public double PercentCached
		{
			get
			{
				return percentCached;
			}
			set
			{
				percentCached = value;
				base.OnPropertyChanged("PercentCached");
			}
		}

		public double PercentReserved
		{
			get
			{
				return percentReserved;
			}
			set
			{
				percentReserved = value;
				base.OnPropertyChanged("PercentReserved");
			}
		}

		public double PercentFree
		{
			get
			{
				return percentFree;
			}
			set
			{
				percentFree = value;
				base.OnPropertyChanged("PercentFree");
			}
		}

		public string ButtonOptimizeText
		{
			get
			{
				return buttonOptimizeText;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				buttonOptimizeText = value;
				base.OnPropertyChanged("ButtonOptimizeText");
			}
		}

		public bool ButtonOptimizeEnable
		{
			get
			{
				return buttonOptimizeEnable;
			}
			set
			{
				buttonOptimizeEnable = value;
				base.OnPropertyChanged("ButtonOptimizeEnable");
			}
		}

		public void CheckStatusOnStart()
		{
			// The count is incremented and saved before ConfigureDevMate, so IsFirstRun there
			// reads the already incremented value.
			AppSettingsService.Current.SetLaunchCount(AppSettingsService.Current.GetLaunchCount() + 1);
            AppSettingsService.Current.Save();
            ConfigureDevMate();
            // While the autoupgrade popup is not suppressed, upgrade options are shown and the
            // update check below is skipped for this launch.
            if (!AppSettingsService.Current.GetDontShowAutoupgradePopup())
            {
                Activation.ShowUpgradeOptions();
                return;
            }
            
            if (AppSettingsService.Current.GetAutoCheckUpdates())
            {
                UpdateVm.CheckForUpdates(false);
            }
        }

        /// <summary>
        /// Assigns process-wide static DevMateKit framework settings: names, the running app's file
        /// version, localization, first-run and beta flags, and a PEM-encoded public RSA key.
        /// </summary>
        private static void ConfigureDevMate()
        {
            CompanyName = "Dratedex";
            ApplicationName = "Memory Optimizer 2";
            ApplicationBundleId = "YOUR_APP_BUNDLE_ID";
            ApplicationVersion = ((MemOptimizerPro.App) Application.Current).AppInfo.FileVersion;
            DMFrameworkSettings.Localization = "en";
            IsFirstRun = AppSettingsService.Current.GetLaunchCount().Equals(0);
            IsBeta = false;
            PublicRSAKey = @"-----BEGIN PUBLIC KEY-----
MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0Kdr3lGMJSS9NybBZJWc
u0c95rdTpDPt6sOgJU6Ew3AMF7vrUitC9Ucbr82+/MoewDwzlfjjVGs8dYlXnRDg
ePE3ezGL/EuosbWvjj5fzH91w5PhWRX8GPVGfcKPgf/fiVhcKVvoznrHq9hk5T5p
kZqpzgkfM84f5x4uUYald6ppwgiI0WPnQYuVfePmZ2L/Dci0sWytV8vcg7lhm1yN
tkznDqUjAuU7k5pMFDUhVTsOXArfUeXX/dW9o0/uO1SjDCbeyxNlUpIECK4uCxJV
tv3542QiiI9mgFvHJc7s3TH9JkV/qUKqQ4Pc2mtUTaF6TmgfNDMfL8Y09FzocAJ0
4wIDAQAB
-----END PUBLIC KEY-----";
        }
	}
}
