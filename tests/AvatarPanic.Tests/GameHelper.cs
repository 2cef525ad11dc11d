using System;
using System.Diagnostics;
using System.IO;

namespace AvatarPanic.Tests
{
    /// <summary>
    /// Starts the program as users start it, feeds it a pad script on standard input and returns
    /// the screen it prints. Each run has its own process; runs given the same save folder share
    /// their saved data.
    /// </summary>
    static class GameHelper
    {
        /// <summary>
        /// A new empty save folder.
        /// </summary>
        public static string NewSaveRoot()
        {
            string root = Path.Combine(Path.GetTempPath(), "avatarpanic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return root;
        }

        /// <summary>
        /// Runs the game with the script (one pad step a line) and returns its standard output.
        /// </summary>
        public static string Play(string script, string saveRoot = null)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "AvatarPanic.dll") + "\"");
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.UseShellExecute = false;
            info.WorkingDirectory = AppContext.BaseDirectory;
            info.Environment["AVATARPANIC_SAVE_ROOT"] = saveRoot ?? NewSaveRoot();

            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(script.Replace("\r", ""));
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Exception("The game failed (" + process.ExitCode + "): " + error.Result + "\n" + output);
                }
                return output;
            }
        }

        /// <summary>
        /// Every screen printed, in order, each from its "== " header to just before its "== end ==".
        /// </summary>
        public static string[] Screens(string output)
        {
            string[] parts = output.Split("== end ==\n", StringSplitOptions.RemoveEmptyEntries);
            return Array.FindAll(parts, p => p.StartsWith("== "));
        }

        /// <summary>
        /// The last screen printed: the text from the last "== " header to its "== end ==".
        /// </summary>
        public static string LastScreen(string output)
        {
            int end = output.LastIndexOf("== end ==");
            int start = end > 1 ? output.LastIndexOf("\n== ", end - 2) + 1 : 0;
            return output.Substring(start, end - start);
        }
    }
}
