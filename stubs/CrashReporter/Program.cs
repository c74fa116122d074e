// Stand-in for the vendor's CrashReporter.exe: it records the crash report it is handed
// (its "/Name value" arguments) in CrashReporter.log beside the crash file and sends nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace CrashReporter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var arguments = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                arguments[args[i].TrimStart('/')] = args[i + 1];
            }

            if (!arguments.TryGetValue("ErrorLocation", out string errorLocation))
            {
                return 1;
            }

            var lines = new List<string> { DateTime.Now.ToString("s") };
            foreach (KeyValuePair<string, string> argument in arguments)
            {
                lines.Add(argument.Key + ": " + argument.Value);
            }

            File.AppendAllLines(Path.Combine(Path.GetDirectoryName(errorLocation), "CrashReporter.log"), lines);
            return 0;
        }
    }
}
