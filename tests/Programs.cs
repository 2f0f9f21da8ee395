/*
 * Provides helpers that start the built executables under mono as child processes with extra
 * environment variables, returning the exit code and the collected output. Root is found by
 * walking up from the bin folder to the folder that holds SyveTia.sln, and Stubs builds paths
 * below its stubs folder. NewFolder gives each test class a fresh temp folder of its own. Both
 * Mono overloads put the bin folder in front of the program name and hand off to Run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SyveTia.Tests
{
    /// <summary>Runs the built programs under Mono, as their users start them.</summary>
    internal static class Programs
    {
        public static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Static field initializers run in textual order, so BinFolder is already set when
        /// FindRoot reads it.
        /// </summary>
        public static readonly string Root = FindRoot();

        public static string Stubs(params string[] parts)
        {
            return Path.Combine(Root, "stubs", Path.Combine(parts));
        }

        public static string NewFolder()
        {
            // A GUID in N format (32 hex digits, no dashes) keeps the folders of test classes
            // running in parallel apart.
            string folder = Path.Combine(Path.GetTempPath(), "syvetia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static int Run(string fileName, string arguments, Dictionary<string, string> environment, out string output)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var variable in environment)
            {
                // These entries add to, or override, the environment that the child inherits from
                // the test process.
                startInfo.EnvironmentVariables[variable.Key] = variable.Value;
            }
            using (var process = Process.Start(startInfo))
            {
                // Stderr is read asynchronously while stdout is read to its end, so neither pipe
                // can fill up and stall the child. Stderr text is appended after all of stdout
                // rather than interleaved with it.
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public static int Mono(string program, string arguments, Dictionary<string, string> environment)
        {
            return Mono(program, arguments, environment, out string output);
        }

        public static int Mono(string program, string arguments, Dictionary<string, string> environment, out string output)
        {
            // The program path is quoted so that a bin folder with spaces still works, and the
            // arguments are passed through unchanged.
            return Run("mono", "\"" + Path.Combine(BinFolder, program) + "\" " + arguments, environment, out output);
        }

        private static string FindRoot()
        {
            string folder = BinFolder;
            while (!File.Exists(Path.Combine(folder, "SyveTia.sln")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }
    }
}
