using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Unbroken.ValtaLor.Windows.Integrations
{
    /// <summary>Finds the videos that OBS Studio recorded while a game was running.</summary>
    public static class ObsStudio
    {
        private static readonly string[] VideoExtensions = { ".mkv", ".mp4", ".mov", ".flv", ".ts" };
        private static DateTime? _since;

        /// <summary>Marks the launch time: recordings made from now on count as new.</summary>
        public static void PrepareBeforeGameLaunch() => _since = DateTime.Now;

        /// <summary>The recordings created since the launch (or since the last call), oldest first.</summary>
        public static IEnumerable<string> GetNewVideos()
        {
            var since = _since;
            _since = DateTime.Now;
            var folder = GetRecordingFolder();
            if (since == null || folder == null || !Directory.Exists(folder))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.EnumerateFiles(folder)
                .Where(f => VideoExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()) && File.GetCreationTime(f) >= since.Value)
                .OrderBy(File.GetCreationTime)
                .ToList();
        }

        // OBS keeps the recording folder in its current profile: [SimpleOutput] FilePath, or [AdvOut] RecFilePath in advanced mode.
        private static string GetRecordingFolder()
        {
            var config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "obs-studio");
            if (!Directory.Exists(config))
            {
                return null;
            }
            var global = ReadIni(Path.Combine(config, "user.ini"));
            if (!global.ContainsKey("Basic.ProfileDir"))
            {
                global = ReadIni(Path.Combine(config, "global.ini"));
            }
            global.TryGetValue("Basic.ProfileDir", out var profile);
            var basic = ReadIni(Path.Combine(config, "basic", "profiles", profile ?? "Untitled", "basic.ini"));
            basic.TryGetValue("Output.Mode", out var mode);
            basic.TryGetValue(mode == "Advanced" ? "AdvOut.RecFilePath" : "SimpleOutput.FilePath", out var folder);
            return string.IsNullOrWhiteSpace(folder) ? Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) : folder;
        }

        /// <summary>Reads an ini file into "Section.Key" = value pairs; a missing file gives none.</summary>
        private static Dictionary<string, string> ReadIni(string path)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(path))
            {
                return values;
            }
            var section = string.Empty;
            foreach (var raw in File.ReadLines(path))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (line.IndexOf('=') > 0)
                {
                    var split = line.IndexOf('=');
                    values[section + "." + line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return values;
        }
    }
}
