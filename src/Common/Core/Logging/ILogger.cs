/*
 * Contract for a sink that records one log message at a time.
 */
namespace Common.Core.Logging
{
    public interface ILogger
    {
        void Log(string message);
    }
}
