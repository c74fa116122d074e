/*
 * Runs a program so that only one process at a time holds a named system semaphore. Run first
 * hooks logging of unhandled exceptions and then tries to take the semaphore. The holder becomes
 * the first instance and may host a named-pipe WCF service through which later instances hand over
 * their arguments. Any other process goes straight to RunSecondInstance. The semaphore is released
 * when RunFirstInstance returns or throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using Common.Core.Logging;
using Common.Core.WCFHelpers;

namespace Common.WinInterop.SingleInstance
{
    public abstract class SingleInstanceProgramBase
    {
        public SingleInstanceImplementation ImplementationUsed { get; set; }

        public ILogger CurrentLogger
        {
            // Reads and writes the shared static Logger, so setting it here changes logging for
            // the whole process.
            get { return Logger.Current; }
            set { Logger.Current = value; }
        }

        public abstract string ProgramId { get; set; }

        public abstract string OtherProcessesExecutionLockingSemaphoreName { get; set; }

        public virtual string ForceFirstInstanceCommandLineArgument
        {
            get { return null; }
        }

        public abstract int RunFirstInstance(List<string> argsList);

        public abstract int RunSecondInstance(List<string> argsList);

        public abstract void OnExternalArgumentsArrived(string[] args);

        public abstract WCFUriBase GetSingleInstanceWcfUri(int processId);

        public abstract bool OnUnhandledException(Exception ex);

        public int GetStandardSuccessExitCode()
        {
            return 0;
        }

        public int Run(string[] args)
        {
            // Logs the bool that OnUnhandledException returns. A thrown object that is not an
            // Exception is wrapped in one that carries its string form.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                Logger.Log("Unhandled exception reported: " + this.OnUnhandledException(e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject))));

            List<string> argsList = new List<string>(args);
            using (Semaphore semaphore = new Semaphore(1, 1, this.OtherProcessesExecutionLockingSemaphoreName))
            {
                // With the force argument present, the call blocks until the semaphore is free.
                // Otherwise WaitOne(0) returns false at once if another instance holds it. A null
                // argument name never matches a command-line entry.
                bool isFirst = argsList.Contains(this.ForceFirstInstanceCommandLineArgument) ? semaphore.WaitOne() : semaphore.WaitOne(0);
                Logger.Log(this.ProgramId + (isFirst ? " runs as the first instance" : " runs as a second instance"));
                if (!isFirst)
                {
                    return this.RunSecondInstance(argsList);
                }

                try
                {
                    using (ServiceHost host = this.ImplementationUsed == SingleInstanceImplementation.Wcf ? this.OpenSingleInstanceService() : null)
                    {
                        return this.RunFirstInstance(argsList);
                    }
                }
                finally
                {
                    semaphore.Release();
                }
            }
        }

        private ServiceHost OpenSingleInstanceService()
        {
            ServiceHost host = new ServiceHost(new SingleInstanceService(this));
            host.AddServiceEndpoint(typeof(ISingleInstanceService), new NetNamedPipeBinding(), this.GetSingleInstanceWcfUri(Process.GetCurrentProcess().Id).Uri);
            host.Open();
            return host;
        }
    }
}
