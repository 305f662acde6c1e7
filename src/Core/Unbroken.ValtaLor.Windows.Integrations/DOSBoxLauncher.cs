using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Unbroken.ValtaLor.Windows.Integrations
{
    /// <summary>Runs DOS games with the DOSBox under the root's ThirdParty folder.</summary>
    public static class DOSBoxLauncher
    {
        internal static string ExePath => FileHelper.GetFullPath(Path.Combine("ThirdParty", "DOSBox", "DOSBox.exe"));

        /// <summary>Reads DOSBox's files in the background as a DOSBox launch begins, so that it starts from the disk cache.</summary>
        public static void StartDosBoxAsync()
        {
            Preload(ExePath);
        }

        /// <summary>
        /// DOSBox mounting the file's folder as C: and running the file. Unless shown, the commands are echoed off;
        /// DOSBox can pause before running the file and before exiting, and exits when the file ends when asked.
        /// </summary>
        internal static ProcessStartInfo GetStartInfo(string file, bool showCommands, bool exitDosBox, bool pauseBeforeCommands, bool pauseBeforeExit)
        {
            var commands = new List<string>();
            if (!showCommands)
            {
                commands.Add("@echo off");
            }
            commands.Add("mount c \"" + Path.GetDirectoryName(file) + "\"");
            commands.Add("c:");
            if (pauseBeforeCommands)
            {
                commands.Add("pause");
            }
            commands.Add(Path.GetFileName(file));
            if (pauseBeforeExit)
            {
                commands.Add("pause");
            }
            if (exitDosBox)
            {
                commands.Add("exit");
            }
            var arguments = "-noconsole " + string.Join(" ", commands.Select(c => "-c \"" + c.Replace("\"", "\\\"") + "\""));
            return new ProcessStartInfo(ExePath, arguments) { WorkingDirectory = Path.GetDirectoryName(ExePath), UseShellExecute = false };
        }

        // Reads the program and the libraries beside it once, on a pool thread; a missing or locked file is skipped.
        internal static void Preload(string exe)
        {
            Task.Run(() =>
            {
                var folder = Path.GetDirectoryName(exe);
                if (!File.Exists(exe) || string.IsNullOrEmpty(folder))
                {
                    return;
                }
                foreach (var file in Directory.GetFiles(folder, "*.dll").Append(exe))
                {
                    try
                    {
                        File.ReadAllBytes(file);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        Root.Logging.PublishIgnoredException(ex, file);
                    }
                }
            });
        }
    }
}
