using System.Resources;

namespace Unbroken.ValtaLor.Windows.BigBox.Properties
{
    // Reads ThemedViews.resx: the Default theme's view XAML, one byte[] entry per view name.
    internal static class ThemedViews
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return s_ResourceManager ??= new ResourceManager("Unbroken.ValtaLor.Windows.BigBox.Properties.ThemedViews", typeof(ThemedViews).Assembly); }
        }
    }
}
