// Stand-in for CefSharp (the Chromium browser engine): the process-wide engine start and stop, and the
// settings the program passes to it. No browser runs.
using System.Collections.Generic;

namespace CefSharp
{
    public enum LogSeverity { Disable }

    public interface IBrowserProcessHandler
    {
    }

    public class CefSettingsBase
    {
        public string CachePath { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public static class Cef
    {
        public static bool Initialize(CefSettingsBase settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            return true;
        }

        public static void ShutdownWithoutChecks()
        {
        }
    }
}

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }
}
