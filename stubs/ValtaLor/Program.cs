// Stand-in for ValtaLor.exe, the desktop companion program that Big Box starts (Core\ValtaLor.exe).
// Only -toggleShell does its work: it makes Big Box the user's Windows shell, or Explorer again, and
// exits 0 when that worked, else 1. Every other command (desktop mode) exits at once with code 0.
using System;
using System.IO;
using Microsoft.Win32;

internal static class Program
{
    private const string WinlogonKey = @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon";

    private static int Main(string[] args)
    {
        return Array.IndexOf(args, "-toggleShell") >= 0 ? ToggleShell() : 0;
    }

    // Explorer is the shell when the Winlogon Shell value (the user's, else the machine's) is unset or
    // names explorer.exe; then the user's value is set to BigBox.exe beside this program, else it is deleted.
    private static int ToggleShell()
    {
        try
        {
            using (var key = Registry.CurrentUser.CreateSubKey(WinlogonKey))
            {
                var shell = ReadShell(key);
                if (shell == null)
                {
                    using (var machine = Registry.LocalMachine.OpenSubKey(WinlogonKey))
                        shell = ReadShell(machine);
                }
                var exe = shell?.Trim('"');
                if (shell == null || string.Equals(Path.GetFileName(exe), "explorer.exe", StringComparison.OrdinalIgnoreCase) || string.Equals(exe, "explorer", StringComparison.OrdinalIgnoreCase))
                    key.SetValue("Shell", "\"" + Path.Combine(AppContext.BaseDirectory, "BigBox.exe") + "\"");
                else
                    key.DeleteValue("Shell");
            }
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }

    private static string ReadShell(RegistryKey key)
    {
        var value = (key?.GetValue("Shell") as string)?.Trim();
        return string.IsNullOrEmpty(value) ? null : value;
    }
}
