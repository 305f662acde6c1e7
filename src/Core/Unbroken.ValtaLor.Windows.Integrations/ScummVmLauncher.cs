using System.Diagnostics;
using System.IO;

namespace Unbroken.ValtaLor.Windows.Integrations
{
    /// <summary>Runs adventure games with the ScummVM under the root's ThirdParty folder.</summary>
    public static class ScummVmLauncher
    {
        internal static string ExePath => FileHelper.GetFullPath(Path.Combine("ThirdParty", "ScummVM", "scummvm.exe"));

        /// <summary>Reads ScummVM's files in the background as a ScummVM launch begins, so that it starts from the disk cache.</summary>
        public static void StartScummVmAsync()
        {
            DOSBoxLauncher.Preload(ExePath);
        }

        /// <summary>ScummVM, full screen, detecting and running the game whose data is in the folder.</summary>
        internal static ProcessStartInfo GetStartInfo(string gameDataFolder)
        {
            var arguments = "--no-console --fullscreen --path=\"" + gameDataFolder + "\" --auto-detect";
            return new ProcessStartInfo(ExePath, arguments) { WorkingDirectory = Path.GetDirectoryName(ExePath), UseShellExecute = false };
        }
    }
}
