using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SolraRa.Tests
{
    /// <summary>
    /// Runs the console as its user does: a script piped into its standard input.
    /// </summary>
    static class PythonConsole
    {
        /// <summary>
        /// environment: variables to set on the console's process (the console reads some, such as
        /// MKL_NUM_THREADS).
        /// </summary>
        public static string Run(string script, IDictionary<string, string> environment = null)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "SolraRa.Hosting.dll");
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetTempPath(),
            };
            if (environment != null)
                foreach (KeyValuePair<string, string> variable in environment)
                    start.Environment[variable.Key] = variable.Value;
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(script.Replace("\r\n", "\n"));
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output.Replace("\r\n", "\n");
            }
        }
    }
}
