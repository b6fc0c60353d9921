// Stand-in for WixSharp's ExternalTool (not served here), written from 005's caller: runs a program
// and returns what it printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace WixSharp.CommonTasks
{
    public class ExternalTool
    {
        public string ExePath { get; set; }
        public string Arguments { get; set; }
        /// <summary>Folders, separated by ';', searched for ExePath when it is not found as given.</summary>
        public string WellKnownLocations { get; set; }

        /// <summary>Runs the program, waits for it, and returns its standard output and error.</summary>
        public string GetConsoleRunOutput()
        {
            var exe = WixSourceBuilder.ToLocalPath(ExePath);
            if (!System.IO.File.Exists(exe))
            {
                exe = (WellKnownLocations ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(dir => Path.Combine(WixSourceBuilder.ToLocalPath(dir), exe))
                    .FirstOrDefault(System.IO.File.Exists) ?? exe;
            }

            var info = new ProcessStartInfo(exe, Arguments ?? "")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }
    }
}
