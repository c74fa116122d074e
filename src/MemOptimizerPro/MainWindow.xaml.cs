/*
 * Main window that shows memory usage and frees the working sets of processes. A two-second
 * DispatcherTimer, started on load, fills percentages in the shared view model from Windows memory
 * APIs. The optimize button first checks the license and asks for a refresh when it is invalid.
 * Otherwise it empties the working set of every process it can open on a background task. It then
 * restores the button and the figures on the UI thread.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using App.Configuration;

namespace MemOptimizerPro
{
    public partial class MainWindow : Window
    {
        private readonly DispatcherTimer refreshTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

        public MainWindow()
        {
            this.DataContext = OptimizerViewModel.Current;
            this.InitializeComponent();
            this.refreshTimer.Tick += (sender, e) => this.RefreshMemory();
        }

        private static OptimizerViewModel ViewModel => OptimizerViewModel.Current;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx buffer);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetPhysicallyInstalledSystemMemory(out ulong totalMemoryInKilobytes);

        [DllImport("psapi.dll", SetLastError = true)]
        private static extern bool GetPerformanceInfo(out PerformanceInformation performanceInformation, uint size);

        [DllImport("psapi.dll", SetLastError = true)]
        private static extern bool EmptyWorkingSet(IntPtr process);

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.RefreshMemory();
            ViewModel.ButtonOptimizeEnable = true;
            this.refreshTimer.Start();
            ViewModel.CheckStatusOnStart();
        }

        private void RefreshMemory()
        {
            // Length must hold the struct size before the call, or GlobalMemoryStatusEx fails; on
            // failure the displayed figures keep their old values.
            MemoryStatusEx status = new MemoryStatusEx { Length = (uint)Marshal.SizeOf(typeof(MemoryStatusEx)) };
            if (!GlobalMemoryStatusEx(ref status))
            {
                return;
            }

            // Installed RAM can exceed what Windows reports as usable. If the installed query
            // fails, the usable total is used, which makes Reserved zero.
            double installed = GetPhysicallyInstalledSystemMemory(out ulong installedKilobytes) ? installedKilobytes * 1024.0 : status.TotalPhysical;
            double cached = 0;
            if (GetPerformanceInfo(out PerformanceInformation performance, (uint)Marshal.SizeOf(typeof(PerformanceInformation))))
            {
                // Cache bytes are the page count times the page size, capped at available memory
                // so that Free never goes negative.
                cached = Math.Min((ulong)performance.SystemCache * (double)(ulong)performance.PageSize, status.AvailablePhysical);
            }

            ViewModel.TotalRam = string.Format("{0:0.0} GB", installed / (1024.0 * 1024.0 * 1024.0));
            // All four percentages use installed RAM as the base. E.g. 16 GB installed, 15.8 GB
            // usable and 6 GB available, of which 2 GB is cached, give Used 61.25%, Cached 12.5%,
            // Free 25% and Reserved 1.25%, which sum to 100.
            ViewModel.PercentUsed = (status.TotalPhysical - status.AvailablePhysical) / installed * 100;
            ViewModel.PercentCached = cached / installed * 100;
            ViewModel.PercentFree = (status.AvailablePhysical - cached) / installed * 100;
            ViewModel.PercentReserved = Math.Max(0, installed - status.TotalPhysical) / installed * 100;
        }

        private void OnOptimizeClick(object sender, RoutedEventArgs e)
        {
            // Without a valid license the click only calls RefreshLicense(true) and returns
            // without optimizing.
            if (!ViewModel.Activation.IsLicenseValid())
            {
                ViewModel.Activation.RefreshLicense(true);
                return;
            }

            // The current label is saved so it can be restored after the work ends.
            string idleText = ViewModel.ButtonOptimizeText;
            ViewModel.ButtonOptimizeEnable = false;
            ViewModel.ButtonOptimizeText = "Recovering Free Memory...";
            Task.Run(() =>
            {
                foreach (Process process in Process.GetProcesses())
                {
                    try
                    {
                        // Process.Handle throws for processes that cannot be opened; those are
                        // skipped, and each Process object is disposed either way.
                        EmptyWorkingSet(process.Handle);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        process.Dispose();
                    }
                }
            }).ContinueWith(task =>
            {
                // The scheduler was taken from the UI thread's context, so this continuation runs
                // there, beside the timer-driven refresh.
                ViewModel.ButtonOptimizeText = idleText;
                ViewModel.ButtonOptimizeEnable = true;
                this.RefreshMemory();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Sequential layout in the field order of the PERFORMANCE_INFORMATION structure. The
        /// UIntPtr fields are pointer-sized, so the struct size differs between 32- and 64-bit
        /// processes and is passed in through Marshal.SizeOf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PerformanceInformation
        {
            public uint Size;
            public UIntPtr CommitTotal;
            public UIntPtr CommitLimit;
            public UIntPtr CommitPeak;
            public UIntPtr PhysicalTotal;
            public UIntPtr PhysicalAvailable;
            public UIntPtr SystemCache;
            public UIntPtr KernelTotal;
            public UIntPtr KernelPaged;
            public UIntPtr KernelNonpaged;
            public UIntPtr PageSize;
            public uint HandleCount;
            public uint ProcessCount;
            public uint ThreadCount;
        }
    }
}
