/*
 * Holds fixed strings shared across the app: the folder names that build the shared data path, the
 * executable name, the update service address, and the package, platform and product identifiers.
 */
using System;
using System.Windows;

namespace App.Configuration
{
    public static class AppConstants
    {
        public const string VendorFolderName                    = "Dratedex";
        public const string AppFolderName                    = "Memory Optimizer 2";
        public const string ExecutableFileName                    = "MemOptimizerPro.exe";
        public const string UpdateServiceUrl                    = "https://api.dratedex.example/live/app-manager";
        public const string PackageId                    = "com.dratedex.mo2.win";
        public const string PlatformName                    = "win";
        public const string ProductTag                    = "mo2";
    }
}
