/*
 * Runs the application as a single instance over WCF. Main builds the program, attaches a file
 * logger and hands the arguments to the base class's Run, which calls RunFirstInstance to start
 * the WPF app or RunSecondInstance to exit with success. Logs are numbered logN.log files in the
 * Logs work directory: each new logger takes the next number, and scanning the folder also deletes
 * older logs. On an unhandled exception, crash logs are saved to a Crash folder and a separate
 * crash reporter process is started with the saved location and the app version.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Common.Core.Logging;
using Common.WinInterop.Logging;
using Common.WinInterop.SingleInstance;

namespace App.Configuration
{
    internal class MainProgram : Common.WinInterop.SingleInstance.SingleInstanceProgramBase
    {
        [STAThread]
        public static int Main(string [] args)
        {
            SingleInstanceProgramBase program = new MainProgram() { ImplementationUsed = SingleInstanceImplementation.Wcf };

            // getLogger returns null when the Logs folder can't be obtained or the file can't be
            // opened, so the program can run with no logger attached.
            program.CurrentLogger = getLogger();
            return program.Run(args);
        }

        public override string ProgramId
        {
            get { return "MemOptimizerPro2"; }
            set { throw new NotSupportedException("Can't set program Id."); }
        }


        public override string OtherProcessesExecutionLockingSemaphoreName
        {
            get { return "MemOptimizerPro2Semaphore"; }
            set { throw new NotSupportedException("Can't set semaphore name."); }
        }


        public override string ForceFirstInstanceCommandLineArgument
        {
            get { return "/restart"; }
        }

        public override int RunFirstInstance(List<string> argsList)
        {
            // InitializeComponent loads what App.xaml declares and must come before Run, which
            // blocks in the message loop and returns the exit code.
            MemOptimizerPro.App app = new MemOptimizerPro.App();
            app.InitializeComponent();
            return app.Run();
        }


        public override void OnExternalArgumentsArrived(string[] args)
        {
            throw new NotImplementedException("External argumets processing is not implemented because it must not be called.");
        }

        public override int RunSecondInstance(List<string> argsList)
        {
            return GetStandardSuccessExitCode();
        }

        public override Common.Core.WCFHelpers.WCFUriBase GetSingleInstanceWcfUri(int processId)
        {
            return SingleInstanceWcfUri.Create(processId.ToString());
        }


        /// <summary>
        /// Returns false when crash logs could not be saved or when the reporter started, and true
        /// only when the reporter process failed to start.
        /// </summary>
        public override bool OnUnhandledException(Exception ex)
        {
            Logger.Log("An unhandled exception:\n\n" + ex.Message + "\n\n" + (ex.InnerException == null ? null : ex.InnerException.Message) + "\n\n==================================");
            string folderToCopyLogsFrom = Path.Combine(WorkDirectories.WorkDirectoryPath, "Crash");
            if (!Directory.Exists(folderToCopyLogsFrom))
            {
                Directory.CreateDirectory(folderToCopyLogsFrom);
            }

            string savedCrashLogsLocation = CrashReportWriter.SaveCrashLogs(folderToCopyLogsFrom, ex.Message);

            // A null or empty location means nothing was saved, so there is nothing to hand to the
            // reporter.
            if (string.IsNullOrEmpty(savedCrashLogsLocation))
            {
                return false;
            }

            string appVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string logsLocation = Path.Combine(WorkDirectories.WorkDirectoryPath, "Logs");
            // When the Logs folder is missing, the argument is left out rather than passed with an
            // empty path.
            string logsLocationArgumentString = Directory.Exists(logsLocation) ? "/LogsLocation \"" + logsLocation + "\"" : string.Empty;
            
            string apiEndpoint = "https://api.vendor.example/live/app-manager/v1/mo2/win/helper/crash";

            Process crashReporterProcess = new Process();
            crashReporterProcess.StartInfo = new ProcessStartInfo("CrashReporter.exe", "/ApplicationIdentifier \"MO2W\" /ApplicationTitle \"Memory Optimizer 2\" /ApplicationVersion \"" + appVersion + "\" /Language \"en\" /ErrorLocation \"" + savedCrashLogsLocation + "\" /ApiUrl \"" + apiEndpoint + "\" " + logsLocationArgumentString );
            return !ProcessStarter.TryStart(crashReporterProcess);
        }

        static ILogger getLogger()
        {
            try
            {
                DirectoryInfo logFolder = WorkDirectories.GetWorkDirectory("Logs", true);
                if (logFolder != null)
                {

                    // Scanning also deletes old logs. With log1 to log7 present this returns 7,
                    // deletes log1 to log3, and the new logger writes log8.log. An empty folder
                    // gives 0, so the first file is log1.log.
                    long lastLog = getLastLogNumber(logFolder);
                    var logFile = new LoggerToTextFile(Path.Combine(logFolder.FullName, string.Format("log{0}.log", ++lastLog)));
                    logFile.Open();
                    return logFile;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Uses the highest number without incrementing, so it normally names the file getLogger
        /// opened. It still deletes old logs, returns null on any error, and with no logs names
        /// log0.log, which need not exist.
        /// </summary>
        public static FileInfo GetLatestLogFile()
        {
            FileInfo result = null;
            try
            {
                DirectoryInfo logFolder = WorkDirectories.GetWorkDirectory("Logs", true);
                if (logFolder != null)
                {

                    long lastLog = getLastLogNumber(logFolder);
                    result = new FileInfo(Path.Combine(logFolder.FullName, string.Format("log{0}.log", lastLog)));
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Returns the highest N among logN.log files, or 0 for a null or empty folder or on any
        /// error.
        /// </summary>
        static long getLastLogNumber(DirectoryInfo folder)
        {
            long lastLog = 0;
            if (folder == null)
                return lastLog;

            try
            {
                string[] logFileNames = Directory.GetFiles(folder.FullName, "log*.log");

                Dictionary<long, string> logMap = new Dictionary<long, string>(logFileNames.Length);
                Regex regex = new Regex(@"log([0-9]+).log", RegexOptions.IgnoreCase);

                foreach (string logFileName in logFileNames)
                {
                    Match match = regex.Match(logFileName);
                    if (match.Success)
                    {
                        try
                        {
                            // A number too large for a long makes Parse throw, so that file is
                            // neither counted nor deleted.
                            long thisLogNo = long.Parse(match.Groups[1].Value);
                            logMap[thisLogNo] = logFileName;
                            if (thisLogNo > lastLog)
                                lastLog = thisLogNo;
                        }
                        catch
                        {
                        }
                    }
                }

                // Deletion waits until every file is seen, because lastLog is final only then.
                // With lastLog 7, logs 4 to 7 stay and 3 and below go.
                foreach (KeyValuePair<long, string> pair in logMap)
                {
                    if (pair.Key <= lastLog - 4)
                    {
                        try
                        {
                            File.Delete(pair.Value);
                        }
                        catch { }
                    }
                }
            }
            catch
            {
            }
            return lastLog;
        }
    }
}
