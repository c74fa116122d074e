/*
 * Writes a crash report file that holds the message, a blank line and the full text of the latest
 * log file. It returns the report's path, or null on any failure.
 */
using System;
using System.IO;
using App.Configuration;

namespace Common.WinInterop.Logging
{
    public static class CrashReportWriter
    {
        public static string SaveCrashLogs(string folder, string message)
        {
            try
            {
                // A timestamp in the format yyyyMMdd_HHmmss_fff, down to milliseconds, keeps
                // report names from clashing.
                string path = Path.Combine(folder, "crash" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".log");
                string log = string.Empty;
                FileInfo logFile = MainProgram.GetLatestLogFile();
                if (logFile != null && logFile.Exists)
                {
                    // FileShare.ReadWrite allows the read while the logger still holds the file
                    // open for appending.
                    using (var reader = new StreamReader(new FileStream(logFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        log = reader.ReadToEnd();
                    }
                }

                File.WriteAllText(path, message + Environment.NewLine + Environment.NewLine + log);
                return path;
            }
            catch
            {
                return null;
            }
        }
    }
}
