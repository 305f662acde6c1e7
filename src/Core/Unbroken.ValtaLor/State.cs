using System;

namespace Unbroken.ValtaLor
{
    /// <summary>Process-wide state shared by the program and its telemetry.</summary>
    public static class State
    {
        public static Guid Id { get; set; }

        public static string MachineId { get; set; }

        public static string Version { get; set; }

        public static bool MainWindowActive { get; set; }

        public static bool Staff { get; set; }

        public static bool StartupVideo { get; set; }
    }
}
