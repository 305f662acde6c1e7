/*
 * Forces the thumbnail cache for eight image types for every game in the data manager. It reports
 * progress through item and checks cont before each type so the caller can stop the run, and hides
 * the popup when done or stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.Data
{
    public static partial class OptionsPages
    {
        static void PopulateCoverFlowImages(Action<int,int> item, Func<bool> cont)
        {
            // ToList copies the values, so the count used for the total stays fixed during the
            // loop.
            List<Unbroken.ValtaLor.Data.GameBase> games = Root.DataManager.Games.Values.ToList();
            var ix = 0;
            // There are eight steps per game, so 10 games give item(0, 80); with no games it gets
            // (0, 0) and the loop is skipped.
            item(0, games.Count * 8);
            foreach (Game current in games)
            {
                // A true result from cont ends the whole loop, leaving the remaining types and
                // games uncached.
                if(cont())
                    break;
                ThumbnailManager.ForcePopulateCacheForGame(current, false, "Boxes");
                ix++;
                item(ix, games.Count * 8);
                if(cont())
                    break;
                ThumbnailManager.ForcePopulateCacheForGame(current, false, "Clear Logos");
                ix++;
                item(ix, games.Count * 8);
                if(cont())
                    break;
                ThumbnailManager.ForcePopulateCacheForGame(current, false, "3D Boxes");
                ix++;
                item(ix, games.Count * 8);
                if(cont())
                    break;
                ThumbnailManager.ForcePopulateCacheForGame(current, false, "Carts");
                ix++;
                item(ix, games.Count * 8);
                if(cont())
                    break;
                ThumbnailManager.ForcePopulateCacheForGame(current, false, "3D Carts");
                ix++;
                item(ix, games.Count * 8);
                if(cont())
                    break;
                ThumbnailManager.ForcePopulateCacheForGame(current, false, "Screenshots");
                ix++;
                item(ix, games.Count * 8);
                if(cont())
                    break;
                ThumbnailManager.ForcePopulateCacheForGame(current, false, "Steam Banners");
                ix++;
                item(ix, games.Count * 8);
                if(cont())
                    break;
                ThumbnailManager.ForcePopulateCacheForGame(current, false, "Marquees");
                ix++;
                item(ix, games.Count * 8);
            }
            // Runs after a full pass or an early stop, handing HidePopup to Threading.Invoke at
            // Input priority.
            Threading.Invoke(() => App.MainViewModel.HidePopup(), System.Windows.Threading.DispatcherPriority.Input);
        }
    }
}
