/*
 * Static entry point that forwards messages to Current and drops them while Current is null.
 */
namespace Common.Core.Logging
{
    public static class Logger
    {
        public static ILogger Current { get; set; }

        public static void Log(string message)
        {
            Current?.Log(message);
        }
    }
}
