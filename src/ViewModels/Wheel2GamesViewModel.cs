/*
 * Subclasses WheelGamesViewModel without adding any state or behaviour of its own.
 */
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class Wheel2GamesViewModel : WheelGamesViewModel
    {
        /// <summary>
        /// Passes both arguments on unchanged, so any setup happens in the base constructor.
        /// </summary>
        public Wheel2GamesViewModel(FilterType filterType, Platform platform) : base(filterType, platform)
        {

        }
    }
}
