/*
 * Starts a process and turns any exception from Start into false instead of throwing.
 */
using System.Diagnostics;

namespace Common.WinInterop.Logging
{
    public static class ProcessStarter
    {
        public static bool TryStart(Process process)
        {
            try
            {
                return process.Start();
            }
            catch
            {
                return false;
            }
        }
    }
}
