using System.Resources;

namespace Unbroken.ValtaLor.Windows.Properties
{
    // Reads PauseViews.resx: the Default pause theme's XAML, keyed by file name with '_' for ' '.
    internal static class PauseViews
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return s_ResourceManager ??= new ResourceManager("Unbroken.ValtaLor.Windows.Properties.PauseViews", typeof(PauseViews).Assembly); }
        }
    }
}
