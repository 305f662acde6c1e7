using System.Resources;

namespace Unbroken.ValtaLor.Windows.BigBox.Properties
{
    // Reads Fonts.resx: the Default theme's font files (.ttf bytes), keyed by font file name.
    internal static class Fonts
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return s_ResourceManager ??= new ResourceManager("Unbroken.ValtaLor.Windows.BigBox.Properties.Fonts", typeof(Fonts).Assembly); }
        }
    }
}
