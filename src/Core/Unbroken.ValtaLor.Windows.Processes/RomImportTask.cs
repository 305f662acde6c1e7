namespace Unbroken.ValtaLor.Windows.Processes
{
    /// <summary>A ROM import handed to the front end to run; the callers read nothing from it yet.</summary>
    public class RomImportTask
    {
    }
}
