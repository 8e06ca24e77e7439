using System;
using System.Diagnostics;
using System.IO;

namespace SolraRa.Tests
{
    /// <summary>
    /// Runs the console as its user does: a script piped into its standard input.
    /// </summary>
    static class PythonConsole
    {
        public static string Run(string script)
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
