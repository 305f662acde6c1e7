/*
 * Text-list entry for one game: shows its title and an optional favorite star, and scales its
 * fonts and padding to the screen height when a view is attached. Title reads and writes straight
 * through to the Game, so Game must be set before Title or FavoriteVisibility is used.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class TextGameViewModel : GameViewModelBase, IViewAware, IDisposable
    {
        private object View
        {
            get {
                return m_View;
            }
            set {
                m_View = value;
            }
        }

        private bool m_Disposed;

        private object m_View;

        public string Title
        {
            get {
                return Game.Title;
            }
            set {
                Game.Title = value;
                ((PropertyChangedBase)this).NotifyOfPropertyChange<string>((Expression<Func<string>>)(() => Title));
            }
        }

        public Visibility FavoriteVisibility
        {
            get {
                // The star shows only when the theme setting is on and the game is a favorite.
                if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowStarNextToFavoritedGames && Game.Favorite)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public TextGameViewModel(Game game)
        {
            Game = game;
        }

        public void AttachView(object view, object context = null)
        {
            View = view;
            Remeasure();
        }

        public object GetView(object context = null)
        {
            return View;
        }

        public void Remeasure()
        {
            // View is cast directly, so it must be null or a UserControl; each named part is sized
            // only if it is found.
            if (((UserControl)View)?.Content is FrameworkElement frameworkElement)
            {
                double screenHeight = WpfTools.ScreenHeight;
                if (frameworkElement.FindName("Title") is TextBlock textBlock)
                {
                    // Same 1/32.5 scale as the star, about 33.2 at 1080 pixels.
                    textBlock.FontSize = screenHeight / 32.5;
                }
                if (frameworkElement.FindName("Favorite") is TextBlock textBlock2)
                {
                    textBlock2.FontSize = screenHeight / 32.5;
                    // Gives the star about 5.7 pixels of right padding at 1080.
                    textBlock2.Padding = new Thickness(0.0, 0.0, screenHeight / 189.5, 0.0);
                }
                if (frameworkElement is Border border)
                {
                    // Uses the same padding ratios as the horizontal menu items.
                    border.Padding = new Thickness(screenHeight / 94.75, screenHeight / 189.5, screenHeight / 63.167, screenHeight / 189.5);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeat calls do nothing; only the view is released here.
            if (!m_Disposed && disposing)
            {
                View = null;
                m_Disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
