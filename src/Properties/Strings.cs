namespace Unbroken.ValtaLor.Windows.BigBox.Properties
{
    // Properties.Strings.X written inside Unbroken.ValtaLor.Windows.BigBox.* binds here; the texts live in the base class.
    internal class Strings : Unbroken.ValtaLor.Properties.Strings
    {
    }
}
