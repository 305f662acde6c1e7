namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    /// <summary>
    /// An entry of an options page; Reload reads its value back from the settings.
    /// </summary>
    public interface IOptionsItem
    {
        void Reload();
    }
}
