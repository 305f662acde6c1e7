using System.Resources;

namespace Unbroken.ValtaLor.Windows.BigBox.Properties
{
    // Reads ThemeImages.resx, embedded under this class's name (see BigBox.csproj).
    internal static class Resources
    {
        private static ResourceManager s_ResourceManager;

        private static ResourceManager ResourceManager
        {
            get { return s_ResourceManager ??= new ResourceManager("Unbroken.ValtaLor.Windows.BigBox.Properties.Resources", typeof(Resources).Assembly); }
        }

        // A ZIP of the Default theme's images, entries relative to the theme folder.
        internal static byte[] Images => (byte[])ResourceManager.GetObject(nameof(Images));
    }
}
