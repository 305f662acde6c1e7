namespace Unbroken.ValtaLor.Windows.Integrations
{
    /// <summary>The AutoHotkey scripts of the game being played (the pause screen runs them with ThirdParty\AutoHotkey\AutoHotkey.exe).</summary>
    public static class AutoHotkey
    {
        /// <summary>The running emulator's exit script, its {{{StartupEXE}}} filled in; null when there is none.</summary>
        public static string CurrentExitGameScript { get; set; }
    }
}
