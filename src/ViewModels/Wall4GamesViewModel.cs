/*
 * Wall layout game list whose type only forwards the filter and platform to WallGamesViewModel.
 */
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class Wall4GamesViewModel : WallGamesViewModel
    {
        public Wall4GamesViewModel(FilterType filterType, Platform platform)
            : base(filterType, platform)
        {
        }
    }
}
