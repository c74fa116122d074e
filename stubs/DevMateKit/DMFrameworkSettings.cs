// Stand-in for the DevMate Kit SDK, which no registry serves: it holds the settings that
// OptimizerViewModel.ConfigureDevMate gives it and does nothing else.
namespace DevMateKit.DMFramework
{
    public static class DMFrameworkSettings
    {
        public static string CompanyName { get; set; }

        public static string ApplicationName { get; set; }

        public static string ApplicationBundleId { get; set; }

        public static string ApplicationVersion { get; set; }

        public static string Localization { get; set; }

        public static bool IsFirstRun { get; set; }

        public static bool IsBeta { get; set; }

        public static string PublicRSAKey { get; set; }
    }
}
