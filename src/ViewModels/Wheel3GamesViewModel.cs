/*
 * Derives from WheelGamesViewModel and inherits everything; it declares no members beyond a
 * constructor.
 */
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class Wheel3GamesViewModel : WheelGamesViewModel
    {
        /// <summary>
        /// Hands filterType and platform to the base constructor as they are; the body stays empty.
        /// </summary>
        public Wheel3GamesViewModel(FilterType filterType, Platform platform) : base(filterType, platform)
        {

        }
    }
}
