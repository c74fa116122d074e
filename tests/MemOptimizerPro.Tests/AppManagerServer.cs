using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using App.Configuration;

namespace MemOptimizerPro.Tests
{
    public sealed class AppManagerServer : IDisposable
    {
        private readonly Process process;

        public AppManagerServer()
        {
            int port = new Uri(AppSettingsService.ServiceUrl).Port;
            // The script path is quoted so that a folder with spaces still reaches Python as one
            // argument.
            this.process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(FindStubsFolder(), "app-manager", "server.py") + "\" " + port) { UseShellExecute = false });
            // The constructor polls up to 100 times, 100 ms apart, which is about ten seconds,
            // then stops the process and throws.
            for (int attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }

            this.Dispose();
            throw new InvalidOperationException("The app-manager stand-in did not start.");
        }

        public static string FindStubsFolder()
        {
            DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binary folder until a parent holds stubs/app-manager.
            while (!Directory.Exists(Path.Combine(folder.FullName, "stubs", "app-manager")))
            {
                folder = folder.Parent;
            }

            return Path.Combine(folder.FullName, "stubs");
        }

        public void Dispose()
        {
            this.process.Kill();
            this.process.WaitForExit();
        }
    }
}
