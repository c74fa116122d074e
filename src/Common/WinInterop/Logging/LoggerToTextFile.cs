/*
 * Appends timestamped lines to a text file; nothing is written until Open has created the writer.
 */
using System;
using System.IO;
using Common.Core.Logging;

namespace Common.WinInterop.Logging
{
    public class LoggerToTextFile : ILogger
    {
        private readonly string path;
        private StreamWriter writer;

        public LoggerToTextFile(string path)
        {
            this.path = path;
        }

        public void Open()
        {
            // FileShare.ReadWrite lets other readers, such as the crash report writer, open the
            // log while it stays open here.
            this.writer = new StreamWriter(new FileStream(this.path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
        }

        public void Log(string message)
        {
            lock (this)
            {
                // Each line is flushed at once, so the file is up to date even if the process ends
                // abruptly.
                this.writer?.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
                this.writer?.Flush();
            }
        }
    }
}
