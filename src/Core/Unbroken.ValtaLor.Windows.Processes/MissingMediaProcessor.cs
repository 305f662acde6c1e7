namespace Unbroken.ValtaLor.Windows.Processes
{
    /// <summary>The missing-media job's processor; the options pages only hold a field of this type.</summary>
    public class MissingMediaProcessor
    {
    }
}
