/*
 * Shows one theme screenshot in a list and, when the user enters it, applies that screenshot's
 * view either to the platform lists or to the games lists. A filters screenshot writes the global
 * and theme-specific settings at once. A games screenshot opens a popup of four actions, and two
 * of those open a second popup to pick a platform or a playlist. Every apply path publishes the
 * theme as used, writes theme and view names onto settings, platforms or playlists, saves, and
 * shows a confirmation. Attaching a view sizes its named controls from the screen height and
 * downloads the preview image in the background.
 */
using Caliburn.Micro;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using Unbroken.ValtaLor.Themes;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Data;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class ThemeScreenshotViewModel : PropertyChangedBase, IViewAware, IDisposable
    {
        /// <summary>
        /// Set once by AttachView, which ignores later calls while this is set; Dispose clears it,
        /// so the view can be attached again after that.
        /// </summary>
        UserControl m_View;
        Image m_Image;
        /// <summary>
        /// Supplies the display name, the FiltersView and GamesView flags, the view name written
        /// into settings, and the name of the preview file to download.
        /// </summary>
        readonly ThemeScreenshot m_Screenshot;
        readonly Theme m_Theme;

        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public ThemeScreenshotViewModel(ThemeScreenshot screenshot, Theme theme)
        {
            m_Screenshot = screenshot;
            m_Theme = theme;
        }

        ~ThemeScreenshotViewModel()
        {
            Dispose(false);
        }

        public string ViewName
        {
            get { return m_Screenshot.HumanViewName; }
        }

        /// <summary>
        /// FiltersView is tested first, so a screenshot with both flags gets the platform-list
        /// label; with neither flag the description is null.
        /// </summary>
        public string Description
        {
            get 
            {
                if(m_Screenshot.FiltersView)
                    return Strings.LabelSelectToApplyThemeViewToPlatformLists;
                if(m_Screenshot.GamesView)
                    return Strings.LabelSelectToApplyThemeViewToGamesLists;
                return null;
            }
        }
  
        /// <summary>
        /// An uninstalled theme only shows an error and changes nothing. The flags are tested in
        /// the same order as in Description, and a screenshot with neither flag does nothing.
        /// </summary>
        public void OnEnter()
        {
            if(!m_Theme.Installed)
            {
                App.MainViewModel.ShowMessage(Strings.ErrorMustInstallTheme);
                return;
            }

            if(m_Screenshot.FiltersView)
                ApplyToPlatformLists();
            else if(m_Screenshot.GamesView)
                ShowGamesViewOptions();
        }

        /// <summary>
        /// Makes this theme the global one and stores the view as the platforms list view in the
        /// theme's own settings. The settings cache is emptied after that save, so cached
        /// theme-specific settings from before the change are not used.
        /// </summary>
        private void ApplyToPlatformLists()
        {
            ThemeDetailsViewModel.PublishUsed(m_Theme.ThemeId);

            Root.DataManager.GetGlobalBigBoxSettings().Theme = m_Theme.Name;
            var settings = Root.DataManager.GetThemeSpecificBigBoxSettings(m_Theme.Name);
            settings.PlatformsListView = m_Screenshot.BigBoxViewName;     
      
            Root.DataManager.SaveThemeSpecificBigBoxSettings(m_Theme.Name, settings);
            Root.DataManager.EmptyBigBoxThemeSpecificSettingsCache();
            Root.DataManager.Save(false);

            // Plugins for the newly selected theme are loaded through the dispatcher at Input
            // priority.
            Threading.Invoke(() =>
            {
                App.LoadThemePlugins(m_Theme.Name);
            }, DispatcherPriority.Input);

            // Each plugin is told the theme changed; an exception from one plugin is logged and
            // does not stop the rest from being notified.
            foreach(ISystemEventsPlugin p in Root.SystemEventsPlugins.Values)
            {
                try
                {
                    p.OnEventRaised("BigBoxThemeChanged");
                }
                catch(Exception ex)
                {
                    Root.Logging.PublishIgnoredException(ex);
                }
            }

            // Deletes cached files matching the platform flow pattern in the top level of the
            // images cache folder; a file that cannot be deleted is logged and skipped.
            string[] files = Paths.GetFolderFiles(Paths.GetBigBoxImagesCacheFolderPath(), ".bbflow-Platform-*", SearchOption.TopDirectoryOnly);
            for(int i=0; i<files.Length; i++)
            {
                string file = files[i];
                try
                {  
                    File.Delete(file);
                }
                catch(Exception ex)
                {
                    Root.Logging.PublishIgnoredException(ex);
                }
            }

            App.MainViewModel.ShowMessage(Strings.LabelSelectedThemeAppliedPlatforms);
        }

        private void ShowGamesViewOptions()
        {
            // Keys are new Action delegates and values are their labels; the popup callback casts
            // the chosen key back to Action and runs it.
            Dictionary<object, string> options = new Dictionary<object, string>();
            options[new Action(ChoosePlatform)] = Strings.LabelApplyToSpecificPlatform;
            options[new Action(ChoosePlaylist)] = Strings.LabelApplyToSpecificPlaylist;
            options[new Action(ApplyToAllGamesListsOverwrite)] = Strings.LabelApplyToAllGamesListsOverwrite;
            options[new Action(ApplyToAllGamesListsExcept)] = Strings.LabelApplyToAllGamesListsExcept;
            ListPopupViewModel p = new ListPopupViewModel(Strings.LabelApplyGamesView, options, i => ((Action)i)());
            App.MainViewModel.ShowPopup(p);
        }

        private void ChoosePlatform()
        {            
            // Platforms are ordered by name before building the options, and each platform object
            // is its own key so the callback gets it back directly.
            Dictionary<object, string> options = Root.DataManager.Platforms.Values.Cast<Platform>()
                .OrderBy(p => p.Name).ToDictionary(p => (object)p, p => p.Name);
            ListPopupViewModel p = new ListPopupViewModel(Strings.LabelApplyGamesView, options, i => ApplyToPlatform((Platform)i));
            App.MainViewModel.ShowPopup(p);
        }

        /// <summary>
        /// Writes the theme and view onto the platform, then recurses into every child from
        /// GetChildren, depth first. It does not save; ApplyToPlatform saves once after the whole
        /// tree is done.
        /// </summary>
        private void ApplyToPlatformTree(IPlatform platform)
        {
            platform.BigBoxTheme = m_Theme.Name;
            platform.BigBoxView = m_Screenshot.BigBoxViewName;
            foreach(IPlatform child in platform.GetChildren())
            {
                ApplyToPlatformTree(child);
            }
        }

        private void ApplyToPlatform(IPlatform platform)
        {
            ThemeDetailsViewModel.PublishUsed(m_Theme.ThemeId);
            ApplyToPlatformTree(platform);
            Root.DataManager.Save(false);         
            App.MainViewModel.ShowMessage(Strings.MessageSelectedThemeAndViewAppliedToPlatform);
        }

        private void ChoosePlaylist()
        {
            Dictionary<object, string> options = Root.DataManager.Playlists.Values
                .OrderBy(p => p.Name).ToDictionary(p => (object)p, p => p.Name);
            ListPopupViewModel p = new ListPopupViewModel(Strings.LabelApplyGamesView, options, i => ApplyToPlaylist((Playlist)i));
            App.MainViewModel.ShowPopup(p);
        }

        /// <summary>
        /// Only the chosen playlist is changed; unlike platforms, no children are visited.
        /// </summary>
        private void ApplyToPlaylist(Playlist playlist)
        {
            ThemeDetailsViewModel.PublishUsed(m_Theme.ThemeId);
            playlist.BigBoxTheme = m_Theme.Name;
            playlist.BigBoxView = m_Screenshot.BigBoxViewName;
            Root.DataManager.Save(false);          
            App.MainViewModel.ShowMessage(Strings.MessageSelectedThemeAndViewAppliedToPlaylist);
        }

        /// <summary>
        /// Stores the view as the theme's games list view, then clears the view override on every
        /// platform and playlist. Their theme is cleared when this theme is already global and set
        /// to it otherwise. Example: with global theme A, applying B gives each item theme B and an
        /// empty view; applying A leaves both empty.
        /// </summary>
        private void ApplyToAllGamesListsOverwrite()
        {
            ThemeDetailsViewModel.PublishUsed(m_Theme.ThemeId);
            var settings = Root.DataManager.GetThemeSpecificBigBoxSettings(m_Theme.Name);
            settings.GamesListView = m_Screenshot.BigBoxViewName;

            Root.DataManager.SaveThemeSpecificBigBoxSettings(m_Theme.Name, settings);
            Root.DataManager.EmptyBigBoxThemeSpecificSettingsCache();

            foreach (PlatformBase platform in Root.DataManager.Platforms.Values)
            {
                platform.BigBoxView = string.Empty;
                platform.BigBoxTheme = Root.DataManager.GetGlobalBigBoxSettings().Theme == m_Theme.Name ? string.Empty : m_Theme.Name;
            }

            foreach (PlatformBase playlist in Root.DataManager.Playlists.Values)
            {
                playlist.BigBoxView = string.Empty;
                playlist.BigBoxTheme = Root.DataManager.GetGlobalBigBoxSettings().Theme == m_Theme.Name ? string.Empty : m_Theme.Name;
            }
            Root.DataManager.Save(false);
            App.MainViewModel.ShowMessage(Strings.MessageSelectedThemeAndViewAppliedToGamesListOverwrite);
        }

        /// <summary>
        /// Sets the global games list view. If this theme is not the global one, platforms and
        /// playlists with no theme of their own get this theme; those that already name a theme
        /// keep it, and no item's view field is touched.
        /// </summary>
        private void ApplyToAllGamesListsExcept()
        {
            ThemeDetailsViewModel.PublishUsed(m_Theme.ThemeId);
            Root.DataManager.GetGlobalBigBoxSettings().GamesListView = m_Screenshot.BigBoxViewName;
            if (Root.DataManager.GetGlobalBigBoxSettings().Theme != m_Theme.Name)
            {
                foreach (PlatformBase platform in Root.DataManager.Platforms.Values)
                    if (string.IsNullOrEmpty(platform.BigBoxTheme))
                        platform.BigBoxTheme = m_Theme.Name;
                foreach (Playlist playlist in Root.DataManager.Playlists.Values)
                    if (string.IsNullOrEmpty(playlist.BigBoxTheme))
                        playlist.BigBoxTheme = m_Theme.Name;
            }
            Root.DataManager.Save(false);
            App.MainViewModel.ShowMessage(Strings.MessageSelectedThemeAndViewAppliedToGamesListExcept);
        }

        /// <summary>
        /// Returns early when a view is already attached. A view that is not a UserControl leaves
        /// m_View null, so nothing is sized, downloaded or raised.
        /// </summary>
        public void AttachView(object v, object context = null)
        {
            if (m_View != null)
                return;

            m_View = v as UserControl;
            if (m_View != null)
            {
                // Sizes scale with screen height: at 1080 the margins are 13.5, font sizes about
                // 33.2 and the grid height 270.
                var wh = WpfTools.ScreenHeight;

                m_Image = m_View.FindName("Image") as Image;
                if (m_Image != null)
                    m_Image.Margin = new Thickness(wh / 80);

                var t1 = m_View.FindName("ViewName") as TextBlock;
                if (t1 != null)
                {
                    t1.Margin = new Thickness(wh / 80);
                    t1.FontSize = wh / 32.5;
                }

                var t2 = m_View.FindName("Description") as TextBlock;
                if (t2 != null)
                {
                    t2.Margin = new Thickness(wh / 80);
                    t2.FontSize = wh / 32.5;
                }

                var g = m_View.FindName("Grid") as Grid;
                if (g != null)
                    g.Height = wh / 4;

                Threading.QueueLongRunning(() =>
                {
                    // The preview comes from the configured theme catalogue; with none set,
                    // nothing is downloaded.
                    if (string.IsNullOrEmpty(ServiceAddresses.Themes))
                        return;
                    // The temporary path keeps the extension of the downloaded file name, so the
                    // saved file carries the image's own extension.
                    string filename = Paths.GetTempFilePath() + Path.GetExtension(m_Screenshot.DownloadFileName);
                    try
                    {
                        RushDownloader.Download(ServiceAddresses.Combine(ServiceAddresses.Themes, "UserUploads/" + m_Screenshot.DownloadFileName), filename);
                        // The loaded image is assigned on the dispatcher; the null check covers a
                        // Dispose that cleared m_Image before loading finished.
                        ImageLoader.Enqueue(filename, ic =>
                        {
                            Threading.Invoke(() =>
                            {
                                if (m_Image != null)
                                    m_Image.Source = ic;
                            }, DispatcherPriority.Input);
                        });
                    }
                    catch { }
                });

                // Raised right after the download is queued, not when the image arrives.
                if (ViewAttached != null)
                    ViewAttached(this, new ViewAttachedEventArgs());
            }
        }

        /// <summary>
        /// Returns null before a view is attached and after Dispose.
        /// </summary>
        public object GetView(object context = null)
        {
            return m_View;
        }

        public void Dispose()
        {
            Dispose(true);
        }
 
        /// <summary>
        /// The finalizer passes false, which returns at once; only an explicit Dispose drops the
        /// view and image references.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if(!disposing)
                return;

            m_Image = null;
            m_View = null;
        }
    }
}
