using System.Resources;

namespace Unbroken.ValtaLor.Windows.Properties
{
    // Reads StartupViews.resx: the Default startup theme's XAML, keyed by file name with '_' for ' '.
    internal static class StartupViews
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return s_ResourceManager ??= new ResourceManager("Unbroken.ValtaLor.Windows.Properties.StartupViews", typeof(StartupViews).Assembly); }
        }
    }
}
