namespace Unbroken.ValtaLor.Windows.BigBox
{
    /// <summary>Imported with "using static" by the keyboard mapping page (OptionsPages.10.cs), which uses no member of it.</summary>
    public static class KeyboardActions
    {
    }
}
