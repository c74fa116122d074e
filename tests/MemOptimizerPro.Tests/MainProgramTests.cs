/*
 * Runs the program's entry point and its crash handler in-process, then checks the files they
 * leave in the work folder. Holding the named semaphore makes Main take its second-instance path.
 * Files are read with shared access because the program may still hold them open.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using App.Configuration;
using Xunit;

namespace MemOptimizerPro.Tests
{
    public class MainProgramTests
    {
        private static readonly string LogsFolder = Path.Combine(WorkDirectories.WorkDirectoryPath, "Logs");

        [Fact]
        public void SecondInstanceStartsNothingAndWritesANewLogPruningOldOnes()
        {
            Directory.CreateDirectory(LogsFolder);
            // Finds the highest existing log number. For "log12.log", Substring(3) gives "12".
            // DefaultIfEmpty gives 0 when there are no logs.
            long last = Directory.GetFiles(LogsFolder, "log*.log").Select(file => long.Parse(Path.GetFileNameWithoutExtension(file).Substring(3))).DefaultIfEmpty(0).Max();
            // Writes five old logs so that pruning has something to remove. With last = 10 these
            // are 11 to 15.
            for (long number = last + 1; number <= last + 5; number++)
            {
                File.WriteAllText(Path.Combine(LogsFolder, "log" + number + ".log"), "old");
            }

            int exitCode;
            using (Semaphore firstInstance = new Semaphore(1, 1, "MemOptimizerPro2Semaphore"))
            {
                // WaitOne(0) takes the only count without waiting, so Main finds the semaphore
                // already held.
                Assert.True(firstInstance.WaitOne(0));
                exitCode = MainProgram.Main(new string[0]);
                firstInstance.Release();
            }

            Assert.Equal(0, exitCode);
            // Continuing the example, Main removes log11 and keeps log12, and its own log is
            // log16.
            Assert.False(File.Exists(Path.Combine(LogsFolder, "log" + (last + 1) + ".log")));
            Assert.True(File.Exists(Path.Combine(LogsFolder, "log" + (last + 2) + ".log")));
            Assert.Contains("MemOptimizerPro2 runs as a second instance", ReadShared(Path.Combine(LogsFolder, "log" + (last + 6) + ".log")));
        }

        [Fact]
        public void UnhandledExceptionSavesACrashFileAndHandsItToTheCrashReporter()
        {
            string message = "Test crash " + Guid.NewGuid();

            new MainProgram().OnUnhandledException(new InvalidOperationException(message));

            string crashFolder = Path.Combine(WorkDirectories.WorkDirectoryPath, "Crash");
            // The GUID in the message makes this test's crash file the single match among older
            // ones.
            string crashFile = Directory.GetFiles(crashFolder, "crash*.log").Single(file => File.ReadAllText(file).StartsWith(message));
            string reporterLog = Path.Combine(crashFolder, "CrashReporter.log");
            // The reporter log can appear after the handler returns, so the test polls for up to
            // 30 seconds. If it times out, the assert below reports the failure.
            SpinWait.SpinUntil(() => File.Exists(reporterLog) && ReadShared(reporterLog).Contains(crashFile), TimeSpan.FromSeconds(30));
            Assert.Contains("ErrorLocation: " + crashFile, ReadShared(reporterLog));
        }

        private static string ReadShared(string path)
        {
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
