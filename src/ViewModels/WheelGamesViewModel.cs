/*
 * Shows a games list as a scrolling flow control, either a wheel or a flat row, beside a strip of
 * index entries for jumping by letter, to favorites, or to the search or filter popups. The Init
 * overloads gather and sort the games, then fill the flow control found by name in the attached
 * view and pick a starting game. Each change of SelectedGame calls LoadSelectedGameDetails, which
 * leads to LoadDetails: it sets artwork, video, music and the marquee, and checks a per-load token
 * between steps. Directional input goes to the flow control or to the index depending on the
 * detected wheel orientation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using Unbroken.ValtaLor.Windows.ViewModels;
using Application = System.Windows.Application;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Games list view model that keeps one selected game and one selected index entry, and keeps
    /// both in step with a FlowControl in its view.
    /// </summary>
    public class WheelGamesViewModel : GamesViewModelBase
    {
        /// <summary>
        /// Number of real games loaded by the last Init call. It stays 0 when only the "no games"
        /// placeholder is shown, so Count does not include the placeholder.
        /// </summary>
        private int m_ActiveCount;
        /// <summary>
        /// Cached flow control from the view. It is filled lazily by the FlowControl property and
        /// cleared in Dispose.
        /// </summary>
        private FlowControl m_FlowControl;
        private bool m_IndexActive;
        private bool m_IsDisposed;
        /// <summary>
        /// Holds the index strip's visibility, exposed as IndexVisibility and not as
        /// TitleVisibility. The constructor sets its first value through CreateIndex's out
        /// parameter. The directional handlers read it to decide whether input may drive the index.
        /// </summary>
        private Visibility m_TitleVisibility;
        /// <summary>
        /// Each of these four holds the time of the last accepted move in its direction. It is used
        /// to throttle repeats to one every 80 ms and to size the next animation.
        /// </summary>
        private DateTime m_NextLeftMove;
        private DateTime m_NextRightMove;
        private DateTime m_NextPageUp;
        private DateTime m_NextPageDown;
        private Game m_SelectedGame;
        private PropertyChangedBase m_SelectedIndex;
        private string m_Title;
        private string m_LogoPath;
        /// <summary>
        /// Null until DetectWheel can inspect the flow control. After that it is true for a wheel
        /// layout.
        /// </summary>
        private bool? m_IsWheel;
        private BindableCollection<PropertyChangedBase> m_Index;
        /// <summary>
        /// Backing delegate for SelectedIndexChanged, written only through the compare-and-swap
        /// accessors below.
        /// </summary>
        private EventHandler<SelectedItemChangedEventArgs> m_SelectedIndexChanged;

        public WheelGamesViewModel(FilterType filterType, Platform platform)
          : base(filterType, platform)
        {
            // The factory lambda makes each index entry a HorizontalMenuItemViewModel, and the
            // code below matches these entries by their Text. The out argument sets the index
            // strip's first visibility.
            Index = MainViewModel.CreateIndex((text, action) => new HorizontalMenuItemViewModel(text, action), out m_TitleVisibility, true);
            // The view model handles its own index changes, so that picking a letter moves the
            // flow control.
            SelectedIndexChanged += new EventHandler<SelectedItemChangedEventArgs>(_IndexSelectionChanged);
        }

        /// <summary>
        /// Reports the number of real games, not the number of items in the flow control.
        /// </summary>
        public override int Count => m_ActiveCount;

        /// <summary>
        /// True when the flow control uses the wheel cover factory, or has one column when it has
        /// no factory. Wheel mode swaps which arrow pairs drive the index and which move through
        /// the games.
        /// </summary>
        private bool IsWheel
        {
            get
            {
                // Detection runs through Threading.Invoke at input priority. If the flow control
                // is not found yet, m_IsWheel stays null, the getter returns false, and the next
                // read tries again.
                if (!m_IsWheel.HasValue)
                    Threading.Invoke(new System.Action(DetectWheel), System.Windows.Threading.DispatcherPriority.Input);
                return m_IsWheel.HasValue && m_IsWheel.Value;
            }
        }

        private FlowControl FlowControl
        {
            get
            {
                // After disposal this always returns null, so input and callbacks that arrive late
                // do nothing to a control that is already disposed.
                if (m_IsDisposed)
                    return null;

                if (m_FlowControl != null)
                    return m_FlowControl;

                // The control is looked up by the element name "FlowControl" inside the view's
                // content. The result is cached only once it is found, so a lookup made before the
                // view is attached is repeated later.
                var content = ((UserControl)this.View)?.Content as FrameworkElement;
                m_FlowControl = content?.FindName("FlowControl") as FlowControl;
                return m_FlowControl;
            }
        }  

        public string GameTitle => m_SelectedGame?.Title;

        /// <summary>
        /// A new factory object is returned on every read.
        /// </summary>
        public CoverFactoryBase CoverFactory => new WheelCoverFactory();

        public string Title
        {
            get => m_Title;
            set
            {
                if (m_Title == value)
                    return;

                m_Title = value;
                // Both visibilities depend on the title as well as the logo, so they are raised
                // here too.
                NotifyOfPropertyChange(() => Title);
                this.NotifyOfPropertyChange(() => this.TitleVisibility);
                this.NotifyOfPropertyChange(() => this.LogoVisibility);
            }
        }

        public Visibility IndexVisibility
        {
            get => m_TitleVisibility;
            set
            {
                if (m_TitleVisibility == value)
                    return;

                m_TitleVisibility = value;
                this.NotifyOfPropertyChange(() => IndexVisibility);
            }
        }

        /// <summary>
        /// Turning the index on first moves its selection to the entry for the current game, so the
        /// strip opens where the user already is in the list.
        /// </summary>
        public override bool IndexActive
        {
            get => m_IndexActive;
            set
            {
                if (m_IndexActive == value)
                    return;

                if (value)
                {
                    Game game = SelectedGame;
                    if (game != null)
                    {
                        PropertyChangedBase add = null;
                        // When favorites are listed first, a favorite game maps to the "★" entry.
                        // Otherwise the entry is matched on the upper-cased first character of
                        // SortTitleOrTitle, for example "m" in "mario" matches "M".
                        if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst && game.Favorite)
                            add = Index.FirstOrDefault(index => index is HorizontalMenuItemViewModel item && item.Text == "★");

                        else
                        {
                            var byFirstLetter = Index.FirstOrDefault(index => index is HorizontalMenuItemViewModel item && item.Text == game.SortTitleOrTitle.Substring(0, 1).ToUpper());
                            // A first character with no entry of its own, such as a digit, falls
                            // back to the "#" entry.
                            if (byFirstLetter == null)
                            {
                                byFirstLetter = Index.FirstOrDefault(index => index is HorizontalMenuItemViewModel item && item.Text == "#");
                            }
                            add = byFirstLetter;
                        }
                        if (add != null)
                        {
                            // The field is set directly and the event is raised with
                            // InitialSelection true, so _IndexSelectionChanged ignores it and the
                            // flow control is not moved away from the current game.
                            m_SelectedIndex = add;
                            NotifyOfPropertyChange(() => SelectedIndex);
                            var handler = m_SelectedIndexChanged;
                            handler?.Invoke(this, new SelectedItemChangedEventArgs(true));
                        }
                    }
                }

                // Visibility changes even when no entry could be matched, for example when no game
                // is selected.
                this.IndexVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                m_IndexActive = value;
            }
        }

        public BindableCollection<PropertyChangedBase> Index
        {
            get => m_Index;
            set => m_Index = value;
        }

        /// <summary>
        /// Shown only when there is a title and no logo. LogoVisibility below is its exact
        /// opposite, so exactly one of the two is visible at any time.
        /// </summary>
        public Visibility TitleVisibility
        {
            get
            {
                if (string.IsNullOrEmpty(m_LogoPath) && !string.IsNullOrEmpty(m_Title))
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility LogoVisibility
        {
            get
            {
                // The logo slot is also visible when both the logo and the title are empty.
                if (!string.IsNullOrEmpty(m_LogoPath) || string.IsNullOrEmpty(m_Title))
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public object Logo
        {
            get
            {
                // DependencyProperty.UnsetValue lets a binding fall back to its fallback value
                // when there is no logo path.
                if (string.IsNullOrEmpty(m_LogoPath))
                    return DependencyProperty.UnsetValue;
                return m_LogoPath;
            }
            set
            {
                // Nothing is done when clearing a logo that is already empty, or when setting the
                // same path again.
                if (string.IsNullOrEmpty(m_LogoPath) && value == DependencyProperty.UnsetValue
                    || value != null && m_LogoPath == value.ToString())
                {
                    return;
                }

                // Any non-null value is stored as its string form. Null clears the path in the
                // branch below. Both branches raise the same three notifications.
                if (value != null)
                {
                    m_LogoPath = value.ToString();
                    this.NotifyOfPropertyChange(() => Logo);
                    this.NotifyOfPropertyChange(() => this.TitleVisibility);
                    this.NotifyOfPropertyChange(() => this.LogoVisibility);
                    return;
                }

                m_LogoPath = null;
                this.NotifyOfPropertyChange(() => Logo);
                this.NotifyOfPropertyChange(() => this.TitleVisibility);
                this.NotifyOfPropertyChange(() => this.LogoVisibility);
            }
        }

        /// <summary>
        /// On the first read after the index is filled, the first entry is chosen lazily and the
        /// event is raised with InitialSelection true. This read does not raise a property change
        /// notification.
        /// </summary>
        public PropertyChangedBase SelectedIndex
        {
            get
            {
                if (m_Index != null)
                {
                    if (m_SelectedIndex == null && m_Index.Count > 0)
                    {
                        m_SelectedIndex = m_Index[0];
                        m_SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(true));
                        return m_SelectedIndex;
                    }
                    return m_SelectedIndex;
                }
                return null;
            }
            set
            {
                // A user-driven change raises the event with InitialSelection false, and this is
                // what makes _IndexSelectionChanged jump the flow control.
                if (m_SelectedIndex == value)
                    return;

                m_SelectedIndex = value;
                NotifyOfPropertyChange(() => SelectedIndex);
                var handler = m_SelectedIndexChanged;
                handler?.Invoke(this, new SelectedItemChangedEventArgs(false));
            }
        }

        /// <summary>
        /// Every assignment, even of the same game, marks navigation in progress and starts a new
        /// details load with the argument 850. RefreshGame passes 0 for the same call.
        /// </summary>
        public override Game SelectedGame
        {
            get => m_SelectedGame;
            set
            {
                m_SelectedGame = value;
                NavigationInProgress = true;
                LoadSelectedGameDetails(850);
                NotifyOfPropertyChange(() => SelectedGame);
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> SelectedIndexChanged
        {
            // Lock-free add: the new delegate is combined with a snapshot of the field and swapped
            // in only if the field still equals that snapshot. If another thread changed it in
            // between, the loop retries with the newer value.
            add
            {
                EventHandler<SelectedItemChangedEventArgs> handler = m_SelectedIndexChanged;
                EventHandler<SelectedItemChangedEventArgs> comparand;
                do
                {
                    comparand = handler;
                    EventHandler<SelectedItemChangedEventArgs> value2 = (EventHandler<SelectedItemChangedEventArgs>)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange(ref m_SelectedIndexChanged, value2, comparand);
                }
                while ((object)handler != comparand);
            }
            // Lock-free removal using the same compare-and-swap retry loop as add.
            remove
            {
                EventHandler<SelectedItemChangedEventArgs> handler = m_SelectedIndexChanged;
                EventHandler<SelectedItemChangedEventArgs> comparand;
                do
                {
                    comparand = handler;
                    EventHandler<SelectedItemChangedEventArgs> value2 = (EventHandler<SelectedItemChangedEventArgs>)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange(ref m_SelectedIndexChanged, value2, comparand);
                }
                while ((object)handler != comparand);
            }
        }

        /// <summary>
        /// Maps a theme image-type name to the matching random image of the selected game. For
        /// "Boxes" and "Carts", ShowBack chooses the back image over the front one. An unrecognised
        /// type gives null, which is still written to ImagePath when updateModel is true.
        /// </summary>
        public override string UpdateImage(string imageType, bool updateModel = true)
        {
            Game game = m_SelectedGame;
            if (game == null)
                return null;
            string image = null;
            if (imageType == "Boxes")
                image = game.ShowBack ? game.GetActualRandomBackImage() : game.GetActualRandomFrontImage();
            else if (imageType == "3D Boxes")
                image = game.GetActualRandom3dImage();
            else if (imageType == "Carts")
                image = game.ShowBack ? game.GetActualRandomCartBackImage() : game.GetActualRandomCartFrontImage();
            else if (imageType == "3D Carts")
                image = game.GetActualRandomCart3dImage();
            else if (imageType == "Screenshots")
                image = game.GetActualRandomScreenshotImage();
            else if (imageType == "Clear Logos")
                image = game.GetRandomImageFilePath("Clear Logo");
            else if (imageType == "Steam Banners")
                image = game.GetRandomImageFilePath("Steam Banner");
            else if (imageType == "Marquees")
                image = game.GetActualRandomMarqueeImage();
            if (updateModel)
                this.ImagePath = image;
            return image;
        }

        /// <summary>
        /// Runs one details load for the selected game. After each step that takes time it compares
        /// detailsInstance with its own token, so a newer selection, or OnEnter or OnEscape
        /// resetting the token to Guid.Empty, stops this load at its next check.
        /// </summary>
        protected override void LoadDetails(Guid instance)
        {
            if (detailsInstance != instance)
                return;
            Game game = m_SelectedGame;
            // Nothing is loaded when another non-popup screen has taken over. The same test is
            // repeated after the screenshot list is built.
            if (game == null || App.MainViewModel.NonPopupActiveViewModel != this)
                return;
            Culture.ApplySavedCulture();
            if (detailsInstance != instance)
                return;
            ActiveGame = game;
            if (detailsInstance != instance)
                return;
            App.MarqueeViewModel?.SelectGame(game);
            if (detailsInstance != instance)
                return;
            UpdateImage(GetImageType());
            if (detailsInstance != instance)
                return;
            DelayDispose(this.GameDetailsViewModel);
            this.GameDetailsViewModel = new GameDetailsViewModel(game, this.filterType);
            if (detailsInstance != instance)
                return;
            this.OnPluginSelectionChanged(this.filterType, this.name, this.platform, game);
            if (detailsInstance != instance)
                return;
            this.videoPath = game.GetVideoPath(false);
            if (detailsInstance != instance)
                return;
            List<string> allScreenshotImages = game.GetAllScreenshotImages().ToList();
            // The window's active state is read once here, so that every media decision below is
            // made against the same state.
            bool mainWindowActive = Unbroken.ValtaLor.State.MainWindowActive;
            if (detailsInstance != instance || App.MainViewModel.NonPopupActiveViewModel != this)
                return;
            string screenshotPath = allScreenshotImages.Count > 0 ? allScreenshotImages[0] : null;
            if (detailsInstance != instance)
                return;
            BigBoxSettings settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            // This first music pass only stops music. Music stops when there is no video or music
            // has priority and either the window is inactive or autoplay has nothing to play. It
            // always stops when the video's audio wins. Starting music is left to the block
            // further down.
            if (string.IsNullOrEmpty(this.videoPath) || settings.PrioritizeMusicOverVideoAudio)
            {
                if (mainWindowActive)
                {
                    if (!settings.AutoPlayMusicGamesList || string.IsNullOrEmpty(game.GetMusicPath()))
                    {
                        Music.StopAndResumeBackground();
                        this.OnMusicStopped();
                    }
                }
                else
                    Music.StopAndResumeBackground();
            }
            else
                Music.StopAndResumeBackground();
            if (detailsInstance != instance)
                return;
            // Media is chosen by three things: whether the video goes into the background slot,
            // because the theme uses background videos and a video exists, or into the foreground;
            // whether the window is active, which gives video, or not, which gives only the first
            // screenshot as a still; and the VLC engine setting. The first screenshot, or null, is
            // always the image that gets loaded.
            if (Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).GamesUseBackgroundVideos && !string.IsNullOrEmpty(this.videoPath))
            {
                if (!mainWindowActive)
                {
                    // For the non-VLC setters the old view models are released before the load is
                    // queued. The VLC setters release them inside their callbacks, just before the
                    // replacement is built.
                    if (!(settings.VideoPlaybackEngine == "VLC"))
                    {
                        DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                        DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
                        ImageLoader.Enqueue(screenshotPath, SetBackgroundImage);
                    }
                    else
                        ImageLoader.Enqueue(screenshotPath, SetVlcBackgroundImage);
                }
                else if (!(settings.VideoPlaybackEngine == "VLC"))
                {
                    DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                    DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
                    ImageLoader.Enqueue(screenshotPath, SetBackgroundVideo);
                }
                else
                    ImageLoader.Enqueue(screenshotPath, SetVlcBackgroundVideo);
            }
            else if (!mainWindowActive)
            {
                if (!(settings.VideoPlaybackEngine == "VLC"))
                {
                    DelayDispose(this.ImageVideoViewModel);
                    ImageLoader.Enqueue(screenshotPath, SetImage);
                }
                else
                    ImageLoader.Enqueue(screenshotPath, SetVlcImage);
            }
            else if (settings.VideoPlaybackEngine == "VLC")
                ImageLoader.Enqueue(screenshotPath, SetVlcVideo);
            else
            {
                DelayDispose(this.ImageVideoViewModel);
                ImageLoader.Enqueue(screenshotPath, SetVideo);
            }
            if (detailsInstance != instance)
                return;
            // The background path is still picked when a background video is used, but it is
            // loaded only when the video does not take the background slot.
            this.backgroundPath = game.GetActualRandomBackgroundImagePath(out bool _);
            if (detailsInstance != instance)
                return;
            if (!Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).GamesUseBackgroundVideos || string.IsNullOrEmpty(this.videoPath))
                ImageLoader.Enqueue(this.backgroundPath, SetBackground);
            if (detailsInstance != instance)
                return;
            this.ClearLogo = game.GetRandomImageFilePath("Clear Logo");
            if (detailsInstance != instance)
                return;
            // The second music pass runs only when the window is active and video audio does not
            // win. A pending skipMusic request is handled first: it either starts this game's
            // music, or takes over music the user already started manually for this game and
            // listens for it to stop.
            if ((string.IsNullOrEmpty(this.videoPath) || settings.PrioritizeMusicOverVideoAudio) && mainWindowActive)
            {

                if (this.skipMusic)
                {
                    this.skipMusic = false;
                    if (settings.AutoPlayMusicGameDetails)
                    {
                        if (!Music.IsManuallyPlaying || Music.LastGame != game)
                        {
                            // Muting both video models keeps the video sound from playing over the
                            // music that is forced to start.
                            this.ImageVideoViewModel?.Mute(); (this.BackgroundViewModel as ImageVideoViewModel)?.Mute();
                            new PlayMusicMenuAction(game, new System.Action(this.OnMusicPlaying), new System.Action(this.OnMusicStopped), true).ForcePlay();
                        }
                        else
                        {
                            this.OnMusicPlaying();
                            // Music is already playing, so only the stop event is hooked to update
                            // this view model's music state.
                            Music.OnMusicStopped += new EventHandler(this.OnMusicStoppedHandler);
                        }
                    }
                    else if (Music.IsManuallyPlaying)
                    {
                        this.OnMusicPlaying();
                        Music.OnMusicStopped += new EventHandler(this.OnMusicStoppedHandler);
                    }
                }
                else if (settings.AutoPlayMusicGamesList && !string.IsNullOrEmpty(game.GetMusicPath()))
                {
                    this.ImageVideoViewModel?.Mute(); (this.BackgroundViewModel as ImageVideoViewModel)?.Mute();
                    new PlayMusicMenuAction(game, new System.Action(this.OnMusicPlaying), new System.Action(this.OnMusicStopped), true).ForcePlay();
                }
                else
                {
                    Music.StopAndResumeBackground();
                    this.OnMusicStopped();
                }

            }
            else
                Music.StopAndResumeBackground();
            if (detailsInstance != instance)
                return;
            // A fixed one-second pause before the load counts as loaded. A details request made
            // during this time is held in gameDetailsDelayed and carried out below, unless a newer
            // selection has replaced this load in the meantime.
            Thread.Sleep(1000);
            if (detailsInstance != instance)
                return;
            this.loaded = true;
            if (!this.gameDetailsDelayed)
                return;
            this.gameDetailsDelayed = false;
            Threading.InvokeFunc(ShowGameDetails);
        }

        /// <summary>
        /// Moves the flow control when the user picks an index entry. Initial selections are
        /// ignored, and so are the search and filter entries, which only act on Enter.
        /// </summary>
        private void _IndexSelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.InitialSelection)
                return;
            var firstHorItem = this.SelectedIndex as HorizontalMenuItemViewModel;
            if (firstHorItem == null)
                return;
            Threading.Invoke(new System.Action(() =>
            {
                FlowControl.FlowControlItem fci;
                int num = 0;
                // "★" goes to position 0, which is where favorites sit when they are sorted first.
                if (firstHorItem.Text == "★")
                    num = 0;
                else if (firstHorItem.Text == "🔎" || firstHorItem.Text == "☷")
                    return;
                else
                {
                    IReadOnlyDictionary<int, FlowControl.FlowControlItem> li = this.FlowControl?.Items;
                    if (li != null)
                    {
                        bool found = false;
                        // Picks the first key, in the order Items.Keys yields them, whose game
                        // sorts at or after the entry's text, ignoring case in the current
                        // culture. When favorites come first, favorites are skipped, because a
                        // favorite named "Zelda" at key 0 would otherwise match almost every
                        // letter. Example: keys 0 and 1 are favorites, key 2 is "Asteroids" and
                        // key 3 is "Batman"; picking "B" skips 0 and 1, rejects "Asteroids" and
                        // lands on 3.
                        foreach (int firstIndex in li.Keys.Where(i =>
                        {
                            if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst && li[i].Game.Favorite)
                                return false;
                            return string.Compare(li[i].Game.SortTitleOrTitle, firstHorItem.Text, StringComparison.CurrentCultureIgnoreCase) >= 0;
                        }))
                        {
                            num = firstIndex;
                            found = true;
                            break;
                        }

                        // If no non-favorite matches, the search is repeated over every game,
                        // favorites included. If that finds nothing either, num stays 0.
                        if (!found)
                        {
                            foreach (int mixIndex in li.Keys.Where(i => string.Compare(li[i].Game.SortTitleOrTitle, firstHorItem.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                            {
                                num = mixIndex;
                                break;
                            }
                        }
                    }
                }
                FlowControl flow = this.FlowControl;
                FlowControl.FlowControlItem flowControlItem1;
                if (flow == null)
                {
                    flowControlItem1 = null;
                }
                else
                {
                    FlowControl.FlowControlItem index = flow.SelectIndex(num);
                    flowControlItem1 = index;
                }
                fci = flowControlItem1;

                // SelectedGame is reassigned only when the landing item holds a different game, so
                // landing on the current game does not restart the details load.
                if (fci == null || fci.Game == this.m_SelectedGame)
                    return;

                this.SelectedGame = fci.Game;
            }));
        }

        /// <summary>
        /// Fills the list from GetGames for a named filter such as a genre. PlatformTitle is set
        /// only for the Platform filter type. Title and FilterTitle get the upper-cased value only
        /// when the theme shows list titles.
        /// </summary>
        public override void Init(FilterType type, string value, string searchQuery, Playlist filters)
        {
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            this.PlatformTitle = type == FilterType.Platform ? value : null;
            this.SearchQuery = searchQuery;
            this.Filters = filters;
            List<Game> games = this.GetGames(type, value, searchQuery, filters).ToList();
            this.Title = settings.ShowGamesListTitle ? value.ToUpper(CultureInfo.CurrentCulture) : null;
            this.FilterTitle = settings.ShowGamesListTitle ? value.ToUpper(CultureInfo.CurrentCulture) : null;
            this.NotifyOfPropertyChange(() => FilterTitle);
            this.filterType = type;
            this.name = value;
            // The flow control is filled inside Threading.Invoke. If the view has no flow control
            // yet, nothing is added and m_ActiveCount is not set.
            Threading.Invoke(new System.Action(() =>
            {
                FlowControl flow = this.FlowControl;
                if (flow == null)
                    return;
                // Each handler is removed before it is added, so a repeated Init leaves exactly
                // one subscription.
                flow.IndexUpdatedFromMouse -= _FlowIndexUpdatedFromMouse;
                flow.IndexUpdatedFromMouse += _FlowIndexUpdatedFromMouse;
                flow.MouseClick -= (EventHandler)(_FlowMouseClick);
                flow.MouseClick += (EventHandler)(_FlowMouseClick);
                if (!settings.ShowFavoritedGamesFirst)
                {
                    // Plain title order. The first game goes to SelectedGame only when none is
                    // selected yet, so a selection that survives from before is kept. Each item
                    // gets its position and the total count.
                    List<Game> list = games.OrderBy(g => g.SortTitleOrTitle).ToList();
                    this.m_ActiveCount = list.Count;
                    if (list.Count != 0)
                    {
                        int num1 = 0;
                        int count = list.Count;
                        foreach (Game game in list)
                        {
                            if (this.m_SelectedGame == null)
                                this.SelectedGame = game;
                            flow.Add(num1, game, count);
                            ++num1;
                        }
                    }
                    else
                    {
                        // An empty result shows one placeholder game titled with the "no games
                        // found" label and selects it, while m_ActiveCount stays 0.
                        var _noGame = new Game();
                        _noGame.Title = Unbroken.ValtaLor.Properties.Strings.LabelNoGamesWereFound;
                        _noGame.Platform = string.Empty;
                        Game noGamesGame = _noGame;
                        flow.Add(0, noGamesGame, 1);
                        this.SelectedGame = noGamesGame;
                        flow.SelectIndex(0);
                        return;
                    }
                }
                else
                {
                    // Favorites-first ordering: favorites come before the rest, each group in
                    // title order. Otherwise this matches the branch above.
                    List<Game> list = games.OrderByDescending(g => g.Favorite).ThenBy(g => g.SortTitleOrTitle).ToList();
                    this.m_ActiveCount = list.Count;
                    if (list.Count != 0)
                    {
                        int num2 = 0;
                        int count = list.Count;
                        foreach (Game game in list)
                        {
                            if (this.m_SelectedGame == null)
                                this.SelectedGame = game;
                            flow.Add(num2, game, count);
                            ++num2;
                        }
                    }
                    else
                    {
                        var _noGame = new Game();
                        _noGame.Title = Unbroken.ValtaLor.Properties.Strings.LabelNoGamesWereFound;
                        _noGame.Platform = string.Empty;
                        Game noGamesGame = _noGame;
                        flow.Add(0, noGamesGame, 1);
                        this.SelectedGame = noGamesGame;
                        flow.SelectIndex(0);
                        return;
                    }
                }
                flow.SelectIndex(0);
            }));
        }

        /// <summary>
        /// Fills the list for one platform or playlist. It also sets the platform's clear logo when
        /// the theme enables it, and afterwards can put back the game that was last selected on
        /// that platform.
        /// </summary>
        public override void Init(Platform plat, string searchQuery, Playlist filters)
        {
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            this.PlatformTitle = plat.Name;
            this.SearchQuery = searchQuery;
            this.Filters = filters;
            this.Logo = !settings.GamesListPlatformClearLogos ? null : plat.GetBigBoxPlatformRandomClearLogoImagePath();
            this.Title = settings.ShowGamesListTitle ? plat.NestedName.ToUpper(CultureInfo.CurrentCulture) : null;
            this.FilterTitle = settings.ShowGamesListTitle ? plat.NestedName.ToUpper(CultureInfo.CurrentCulture) : null;
            this.NotifyOfPropertyChange(() => FilterTitle);
            this.filterType = FilterType.Platform;

            this.platform = plat;
            List<Game> list2;
            // A Playlist supplies its own games under the theme's hide and show settings. Only the
            // search query and any filters are applied here, and favorites-first reorders by the
            // Favorite flag alone.
            if (this.platform is Playlist data)
            {
                List<Game> list1 = data.GetGames(true, settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage).Cast<Game>().Where(g => string.IsNullOrEmpty(searchQuery) || DataManagerBase.SearchValueFound(searchQuery, g, !Root.DataManager.Settings.UseOldSearchSyntax)).ToList();
                if (filters != null)
                    list1 = filters.AutoFilter(list1).ToList();
                list2 = settings.ShowFavoritedGamesFirst ? list1.OrderByDescending(g => g.Favorite).ToList() : list1;
            }
            else
            {
                // Any other platform is built from all games, matching the platform name ignoring
                // case and applying each hide or show setting, for example a hidden game is kept
                // only when ShowHiddenGames is on.
                List<Game> list1 = ((DataManagerBase)Root.DataManager).Games.Values.Cast<Game>().Where(game => (string.IsNullOrEmpty(searchQuery) || DataManagerBase.SearchValueFound(searchQuery, game, !Root.DataManager.Settings.UseOldSearchSyntax)) && string.Equals(game.Platform, plat.Name, StringComparison.OrdinalIgnoreCase) && (!game.Hide || settings.ShowHiddenGames) && (!game.Broken || settings.ShowBrokenGames) && (!settings.HideGamesMissingVideos || !game.MissingVideo) && (!settings.HideGamesMissingClearLogoImage || !game.MissingClearLogoImage) && (!settings.HideGamesMissingScreenshotImage || !game.MissingScreenshotImage) && (!settings.HideGamesMissingBackgroundImage || !game.MissingBackgroundImage) && (!settings.HideGamesMissingBoxFrontImage || !game.MissingBoxFrontImage)).ToList();
                if (filters != null)
                    list1 = filters.AutoFilter(list1).ToList();
                // Favorites-first sorts favorites ahead and then by title; otherwise the list is
                // in title order only.
                list2 = settings.ShowFavoritedGamesFirst ? list1.OrderByDescending(g => g.Favorite).ThenBy(g => g.SortTitleOrTitle).ToList() : list1.OrderBy(g => g.SortTitleOrTitle).ToList();
            }
            Threading.Invoke(() =>
            {
                FlowControl flow = this.FlowControl;

                if (flow == null)
                    return;

                flow.IndexUpdatedFromMouse -= new EventHandler(this._FlowIndexUpdatedFromMouse);
                flow.IndexUpdatedFromMouse += new EventHandler(this._FlowIndexUpdatedFromMouse);
                flow.MouseClick -= _FlowMouseClick;
                flow.MouseClick += _FlowMouseClick;
                if (list2.Count == 0)
                {
                    var _noGame = new Game();
                    _noGame.Title = Unbroken.ValtaLor.Properties.Strings.LabelNoGamesWereFound;
                    _noGame.Platform = string.Empty;
                    Game noGamesGame = _noGame;
                    flow.Add(0, noGamesGame, 1);
                    this.SelectedGame = noGamesGame;
                    flow.SelectIndex(0);
                }
                else
                {
                    Game selectingGame = null;
                    int num = 0;
                    int count = list2.Count;
                    foreach (Game game in list2)
                    {
                        if (selectingGame == null)
                            selectingGame = game;
                        flow.Add(num, game, count);
                        ++num;
                    }
                    // When last-game restoring is on and the platform has a LastGameId, that game
                    // is selected at its position in the list. Example: the ID matches the 5th
                    // game, so index 4 is selected. An ID that is not in the filtered list falls
                    // back to the first game.
                    if (settings.SaveLastGameWhenNavigatingGamesList && !String.IsNullOrEmpty(this.platform.LastGameId))
                    {
                        Game game = list2.FirstOrDefault(g => this.platform.LastGameId == g?.Id);
                        if (game != null)
                        {
                            this.SelectedGame = game;
                            flow.SelectIndex(list2.IndexOf(game));
                        }
                        else
                        {
                            this.SelectedGame = selectingGame;
                            flow.SelectIndex(0);
                        }
                    }
                    else
                    {
                        this.SelectedGame = selectingGame;
                        flow.SelectIndex(0);
                    }
                }
            });
            // Set after the Invoke call, from the list itself, so it is set even when the flow
            // control was missing.
            this.m_ActiveCount = list2.Count;
        }

        protected override GameViewModelBase GetNewGameViewModel(Game game)
        {
            // This view shows games only through the flow control and builds no per-game view
            // models, so the base hook is unsupported.
            throw new InvalidOperationException("Unsupported for the WheelGamesView.");
        }

        /// <summary>
        /// Returns false when a request is already waiting or nothing is selected. Before the
        /// details load finishes, it only sets gameDetailsDelayed and returns true, and LoadDetails
        /// later opens the details screen.
        /// </summary>
        public override bool ShowGameDetails()
        {
            if (this.gameDetailsDelayed)
                return false;
            if (this.loaded)
            {
                if (this.m_SelectedGame == null)
                    return false;
                Music.StopAndResumeBackground();
                OnMusicStopped();
                this.PauseVideo();
                App.MainViewModel.ShowGame((IGame)this.m_SelectedGame, this.filterType, (PlatformBase)this.platform);
                return true;
            }
            this.gameDetailsDelayed = true;
            return true;
        }

        /// <summary>
        /// With the index closed, Enter opens the game's details, or starts the game when the theme
        /// skips the details screen. Clearing detailsInstance first stops any details load still
        /// running.
        /// </summary>
        public override bool OnEnter()
        {
            if (!IndexActive)
            {
                if (m_SelectedGame == null)
                    return false;
                detailsInstance = Guid.Empty;
                Music.StopAndResumeBackground();
                OnMusicStopped();
                PauseVideo();
                if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().SkipGameDetailsScreen)
                {
                    App.MainViewModel.ShowGame((IGame)this.m_SelectedGame, this.filterType, (PlatformBase)this.platform);
                    return true;
                }
                this.Play();
                return true;
            }
            // With the index open, the search and filter entries open their popups. Letter and
            // favorite entries have already moved the flow control when selected, so for them
            // Enter only closes the index.
            var item = this.SelectedIndex as HorizontalMenuItemViewModel;
            if (item != null && item.Text == "🔎")
            {
                IndexActive = false;
                App.MainViewModel.ShowSearchPopup();
                return true;
            }

            if (item != null && item.Text == "☷")
            {
                IndexActive = false;
                App.MainViewModel.ShowFilterPopup(Filters);
                return true;
            }
            IndexActive = false;
            return true;
        }

        /// <summary>
        /// Escape first closes an open index. A list with no selection lets the caller handle
        /// Escape.
        /// </summary>
        public override bool OnEscape(bool held)
        {
            if (IndexActive)
            {
                IndexActive = false;
                return true;
            }
            if (m_SelectedGame == null)
                return false;
            bool flag = App.MainViewModel.GetNavigationManager().PreviousModelIsSystemMenu;
            BigBoxSettings settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            bool requireHoldToBackToSystem = settings?.RequireHoldToBackToSystem ?? false;
            // When the previous screen is the system menu and the theme requires a hold to go back
            // there, a short press is refused and only a held press goes on.
            if (flag && !held && requireHoldToBackToSystem)
                return false;

            // Before leaving, the pending details load is cancelled, the image and video worker
            // queues are emptied, the last game is saved, and music and video are stopped and
            // released.
            detailsInstance = Guid.Empty;
            FlowVideo.ClearLoadingQueue();
            FlowImageManager.EmptyWorkerQueues();
            ThumbnailManager.EmptyWorkerQueues();
            SetSelectorDirections(true);
            SaveLastGame();
            Music.StopAndResumeBackground();
            OnMusicStopped();
            DisposeVideo(true);
            DelayDispose(imageVideoView);
            DelayDispose(backgroundVideoView);
            if (!flag || !requireHoldToBackToSystem)
            {
                App.MainViewModel.Back();
                return true;
            }
            else
            {
                App.MainViewModel.ShowSystem(false);
                return true;
            }
        }

        /// <summary>
        /// The first press on a closed index only opens it. After that the selection steps back one
        /// entry, and a single press on the first entry wraps to the last, for example from entry 0
        /// of 28 to entry 27. A held press stops at the start and returns false.
        /// </summary>
        private bool MoveIndexPrevious(bool held)
        {
            if (m_IndexActive)
            {
                IndexActive = true;
                int num;
                if ((num = Index.IndexOf(SelectedIndex)) <= 0)
                {
                    if (!held)
                    {
                        SelectedIndex = Index[Index.Count - 1];
                        return true;
                    }
                    return false;
                }
                SelectedIndex = Index[num - 1];
                return true;
            }

            IndexActive = true;
            return true;
        }

        /// <summary>
        /// Mirror of MoveIndexPrevious: opens the index first, then steps forward, wrapping from
        /// the last entry to entry 0 only on a single press.
        /// </summary>
        private bool MoveIndexNext(bool held)
        {
            if (!m_IndexActive)
            {
                IndexActive = true;
                return true;
            }

            IndexActive = true;
            int num;
            if ((num = Index.IndexOf(SelectedIndex)) < Index.Count - 1)
            {
                SelectedIndex = Index[num + 1];
                return true;
            }
            if (!held)
            {
                SelectedIndex = Index[0];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any game move closes the index. Outside attract mode, a move within 80 ms of the
        /// previous left move is refused and returns false.
        /// </summary>
        private bool MoveLeft(bool held)
        {
            if (IndexActive)
                IndexActive = false;

            if (!PluginHelper.StateManager.IsBigBoxInAttractMode && DateTime.Now.Subtract(m_NextLeftMove).TotalMilliseconds < 80.0)
                return false;

            DateTime last = m_NextLeftMove;
            SetSelectorDirections(false);
            bool flag = false;
            Threading.Invoke(() =>
            {
                FlowControl flowControl = FlowControl;
                if (flowControl == null)
                    return;

                DateTime now = DateTime.Now;
                // The animation lasts as long as the time since the last accepted move, so faster
                // input gives quicker animations. Example: a move 120 ms after the previous one
                // animates for 120 ms.
                flowControl.AnimationDuration = TimeSpan.FromMilliseconds(now.Subtract(last).TotalMilliseconds);
                Game selectedGame = flowControl.MoveLeft(held);
                if (selectedGame == this.SelectedGame)
                    return;

                this.SelectedGame = selectedGame;
                // The flag is read after Threading.Invoke returns, so it reports a move only when
                // the action has already run by then.
                flag = true;
            });
            // The time is taken after the move, so the 80 ms throttle and the next animation are
            // measured from when this move finished.
            m_NextLeftMove = DateTime.Now;
            return flag;
        }

        /// <summary>
        /// Mirror of MoveLeft for the right direction, with its own timestamp and with selector
        /// directions set forward.
        /// </summary>
        private bool MoveRight(bool held)
        {
            if (IndexActive)
                IndexActive = false;

            if (!PluginHelper.StateManager.IsBigBoxInAttractMode && DateTime.Now.Subtract(m_NextRightMove).TotalMilliseconds < 80.0)
                return false;

            DateTime last = m_NextRightMove;
            SetSelectorDirections(true);

            bool flag = false;
            Threading.Invoke(() =>
            {
                FlowControl flowControl = FlowControl;
                if (flowControl == null)
                    return;

                DateTime now = DateTime.Now;
                flowControl.AnimationDuration = TimeSpan.FromMilliseconds(now.Subtract(last).TotalMilliseconds);
                Game selectedGame = flowControl.MoveRight(held);
                if (selectedGame == this.SelectedGame)
                    return;

                this.SelectedGame = selectedGame;
                flag = true;
            });
            m_NextRightMove = DateTime.Now;
            return flag;
        }

        /// <summary>
        /// Plays the move sound only when the selection changed. In attract mode it plays only if
        /// the theme enables it; otherwise it plays on a single press, and on a held press only if
        /// the theme enables sound while input is held.
        /// </summary>
        public override void OnMoveNext(bool held)
        {
            if (MoveRight(held))
            {
                BigBoxSettings settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
                if (Root.StateManager.IsBigBoxInAttractMode)
                {
                    if (settings?.PlayMoveInAttractMode == true)
                        App.MainViewModel.Sound.PlayMove(false);
                }
                else if (!held)
                {
                    App.MainViewModel.Sound.PlayMove(false);
                }
                else if (settings?.PlayMoveWhileInputHeld == true)
                {
                    App.MainViewModel.Sound.PlayMove(false);
                    return;
                }
            }
        }

        /// <summary>
        /// Same sound rules as OnMoveNext, applied to a backward move.
        /// </summary>
        public override void OnMovePrevious(bool held)
        {
            if (!MoveLeft(held))
                return;
            BigBoxSettings settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
            if (!Root.StateManager.IsBigBoxInAttractMode)
            {
                if (!held)
                {
                    App.MainViewModel.Sound.PlayMove(false);
                    return;
                }
                else if (settings?.PlayMoveWhileInputHeld == true)
                {
                    App.MainViewModel.Sound.PlayMove(false);
                    return;
                }
            }
            else if (settings?.PlayMoveInAttractMode == true)
            {
                App.MainViewModel.Sound.PlayMove(false);
                return;
            }
        }

        /// <summary>
        /// In a flat layout, left moves through the games, but only when the index is hidden or
        /// left is the only direction pressed. In a wheel layout, left steps the index backward
        /// under the same condition.
        /// </summary>
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            if (!IsWheel)
            {
                if(m_TitleVisibility != Visibility.Visible || onlyLeftPressed)
                {
                    this.NavigationDirection = new Point(-1.0, 0.0);
                    return MoveLeft(held);
                }
                return false;
            }
            if (m_TitleVisibility != Visibility.Visible && !onlyLeftPressed)
                return false;
            return MoveIndexPrevious(held);
        }

        /// <summary>
        /// Wheel layout: right steps the index forward. Flat layout: right moves to the next game
        /// unless the index is visible and other directions are pressed too.
        /// </summary>
        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (IsWheel)
            {
                if (m_TitleVisibility != Visibility.Visible && !onlyRightPressed)
                    return false;
                return MoveIndexNext(held);
            }

            if (m_TitleVisibility == Visibility.Visible && !onlyRightPressed)
                return false;
            this.NavigationDirection = new Point(1.0, 0.0);
            return MoveRight(held);
        }

        /// <summary>
        /// The opposite of left and right: in a flat layout up drives the index, and in a wheel
        /// layout up moves to the previous game with an upward navigation direction.
        /// </summary>
        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            if (!IsWheel)
            {
                if (m_TitleVisibility != Visibility.Visible && !onlyUpPressed)
                    return false;
                return MoveIndexPrevious(held);
            }
            if (m_TitleVisibility != Visibility.Visible || onlyUpPressed)
            {
                this.NavigationDirection = new Point(0.0, 1.0);
                return MoveLeft(held);
            }
            return false;
        }

        /// <summary>
        /// Flat layout: down steps the index forward. Wheel layout: down moves to the next game
        /// unless the index is visible and other directions are pressed too.
        /// </summary>
        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            if (!IsWheel)
            {
                if (m_TitleVisibility != Visibility.Visible && !onlyDownPressed)
                    return false;
                return MoveIndexNext(held);
            }
            if (m_TitleVisibility == Visibility.Visible && !onlyDownPressed)
                return false;

            this.NavigationDirection = new Point(0.0, -1.0);
            return MoveRight(held);
        }

        /// <summary>
        /// Jumps a page of games forward with the same 80 ms throttle outside attract mode, and
        /// returns true only when the page jump changed the selected game.
        /// </summary>
        public override bool OnPageDown()
        {
            if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                if (DateTime.Now.Subtract(m_NextPageDown).TotalMilliseconds < 80.0)
                    return false;
            }
            m_NextPageDown = DateTime.Now;
            SetSelectorDirections(true);
            bool flag = false;
            Threading.Invoke(() =>
            {
                Game game = FlowControl?.PageDown();

                if (game == null || game == this.SelectedGame)
                    return;

                this.SelectedGame = game;
                flag = true;
            });
            return flag;
        }

        /// <summary>
        /// Page jump backward, with its own timestamp and the same throttle and return rules as
        /// OnPageDown.
        /// </summary>
        public override bool OnPageUp()
        {
            if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                if (System.DateTime.Now.Subtract(m_NextPageUp).TotalMilliseconds < 80.0)
                    return false;
            }
            m_NextPageUp = DateTime.Now;
            SetSelectorDirections(false);
            bool flag = false;
            Threading.Invoke(() =>
            {
                Game game = FlowControl?.PageUp();
                if (game == null || game == SelectedGame)
                    return;

                SelectedGame = game;
                flag = true;
            });
            return flag;
        }

        public override void ViewImagesFullscreen()
        {
            if (m_SelectedGame == null)
                return;
            PauseVideo();
            App.MainViewModel.ShowImages(m_SelectedGame, this);
        }

        public override void Play()
        {
            if (m_SelectedGame == null)
                return;
            // The video is paused when the game starts, and RefreshGame is run afterwards to
            // reload the details and resume video playback.
            App.MainViewModel.PlayGame(m_SelectedGame, null, new System.Action(PauseVideo), new System.Action(RefreshGame), null);
        }

        public override void FlipBox()
        {
            if (m_SelectedGame != null)
            {
                // The flipped side is saved on the game itself, and the image is rebuilt at once
                // for the current image type.
                m_SelectedGame.ShowBack = !m_SelectedGame.ShowBack;
                UpdateImage(GetImageType());
                return;
            }
            return;
        }

        public override void PlayMusic()
        {
            if (this.m_SelectedGame != null)
                new PlayMusicMenuAction(this.m_SelectedGame, new System.Action(this.OnMusicPlaying), new System.Action(this.OnMusicStopped), false).ForcePlay();
        }

        /// <summary>
        /// Starts a details load with the argument 0, where a new selection passes 850, and resumes
        /// the view's video controls.
        /// </summary>
        public override void RefreshGame()
        {
            LoadSelectedGameDetails(0);
            Threading.Invoke(new System.Action(ResumeVideos));
        }

        /// <summary>
        /// After the base attach, the list named "Index" is hooked to keep its selected entry
        /// scrolled into view, and is placed and sized from the screen height. Example: at 1080
        /// pixels it sits 18 above the bottom and is about 56.8 high.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            UserControl userControl = (UserControl)this.View;
            if (!(userControl?.Content is FrameworkElement content))
                return;
            double height = WpfTools.ScreenHeight;
            ListBox target = content.FindName("Index") as ListBox;
            if (target != null)
            {
                target.SelectionChanged += _IndexListSelectionChanged;
                Canvas.SetBottom(target, height / 60.0);
                target.Height = height / 19.0;
            }
        }

        private static void _IndexListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            listBox?.ScrollIntoView(listBox.SelectedItem);
        }

        /// <summary>
        /// A mouse-driven change in the flow control is copied to SelectedGame, which starts a
        /// details load.
        /// </summary>
        private void _FlowIndexUpdatedFromMouse(object sender, EventArgs e)
        {
            this.SelectedGame = this.FlowControl?.SelectedGame;
        }

        /// <summary>
        /// A click acts like Enter, and the select sound plays only when Enter was handled.
        /// </summary>
        private void _FlowMouseClick(object sender, EventArgs e)
        {
            if (this.OnEnter())
                App.MainViewModel?.Sound?.PlaySelect();
        }

        protected override void Dispose(bool disposing)
        {
            if (this.m_IsDisposed)
                return;
            if (disposing)
            {
                // The flag is set first so the FlowControl getter returns null right away and
                // blocks new work against the control while it is being disposed.
                this.m_IsDisposed = true;
                this.ImagePath = null;
                Threading.Invoke(new System.Action(DisposeFlowControl));
                this.m_FlowControl = null;
                base.Dispose(true);
                GarbageCollection.Process();
            }
        }

        /// <summary>
        /// With no cover factory, a single column counts as a wheel. Otherwise the factory's type
        /// decides. Nothing is set while the flow control cannot be found, so IsWheel tries again
        /// later.
        /// </summary>
        private void DetectWheel()
        {
            if (this.FlowControl == null)
                return;
            if (this.FlowControl.CoverFactory == null)
            {
                this.m_IsWheel = this.FlowControl.Columns == 1;
            }
            else
            {
                this.m_IsWheel = this.FlowControl.CoverFactory is WheelCoverFactory;
            }
        }
        /// <summary>
        /// VLC variant: old background models are released, then an empty model is built and given
        /// the still image with no video.
        /// </summary>
        private void SetVlcBackgroundImage(System.Windows.Media.ImageSource image)
        {
            DelayDispose((this.BackgroundViewModel as BackgroundViewModel));
            DelayDispose((this.BackgroundViewModel as ImageVideoViewModel));
            ImageVideoViewModel viewModel = new ImageVideoViewModel(false);
            this.BackgroundViewModel = viewModel;
            viewModel.Init(image, null);
        }
        private void SetBackgroundImage(System.Windows.Media.ImageSource image)
        {
            this.BackgroundViewModel = new ImageVideoViewModel(image, (string)null, false);
        }
        /// <summary>
        /// VLC variant for a background video: the model is given the still image first and the
        /// current videoPath.
        /// </summary>
        private void SetVlcBackgroundVideo(System.Windows.Media.ImageSource image)
        {
            DelayDispose((this.BackgroundViewModel as BackgroundViewModel));
            DelayDispose((this.BackgroundViewModel as ImageVideoViewModel));
            ImageVideoViewModel viewModel = new ImageVideoViewModel(false);
            this.BackgroundViewModel = viewModel;
            viewModel.Init(image, this.videoPath);
        }
        private void SetBackgroundVideo(System.Windows.Media.ImageSource image)
        {
            this.BackgroundViewModel = new ImageVideoViewModel(image, this.videoPath, false);
        }
        /// <summary>
        /// VLC foreground still: the old foreground model is released here because the non-VLC path
        /// releases it before the load is queued.
        /// </summary>
        private void SetVlcImage(System.Windows.Media.ImageSource image)
        {
            DelayDispose((IDisposable)this.ImageVideoViewModel);
            this.ImageVideoViewModel = new ImageVideoViewModel(false);
            this.ImageVideoViewModel.Init(image, null);
        }
        private void SetImage(System.Windows.Media.ImageSource image)
        {
            this.ImageVideoViewModel = new ImageVideoViewModel(image, (string)null, false);
        }
        private void SetVlcVideo(System.Windows.Media.ImageSource image)
        {
            DelayDispose((IDisposable)this.ImageVideoViewModel);
            this.ImageVideoViewModel = new ImageVideoViewModel(false);
            this.ImageVideoViewModel.Init(image, this.videoPath);
        }
        private void SetVideo(System.Windows.Media.ImageSource image)
        {
            this.ImageVideoViewModel =
                new ImageVideoViewModel(image, this.videoPath, false);
        }
        /// <summary>
        /// Plain background image. Either kind of model in the background slot is released before
        /// the new one is set.
        /// </summary>
        private void SetBackground(System.Windows.Media.ImageSource i)
        {
            DelayDispose((this.BackgroundViewModel as BackgroundViewModel));
            DelayDispose((this.BackgroundViewModel as ImageVideoViewModel));
            this.BackgroundViewModel = new BackgroundViewModel(i);
        }
        /// <summary>
        /// Adapts the Music.OnMusicStopped event signature to OnMusicStopped, and is subscribed in
        /// LoadDetails when music that was already playing is taken over.
        /// </summary>
        private void OnMusicStoppedHandler(object sender, EventArgs e)
        {
            this.OnMusicStopped();
        }
        /// <summary>
        /// Resumes every video control in the view's visual tree, across both video control types.
        /// A FlowVideo is restarted only when its PlayVideo flag is set.
        /// </summary>
        private void ResumeVideos()
        {
            if (!(this.View is UserControl view))
                return;
            foreach (Unbroken.ValtaLor.Windows.Controls.VideoControl child in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>((DependencyObject)view))
                child.ResumeVideo();
            foreach (Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl child in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl>((DependencyObject)view))
                child.ResumeVideo();
            foreach (FlowVideo child in ChildViewModelBase.FindVisualChildren<FlowVideo>((DependencyObject)view))
            {
                if (child.PlayVideo)
                    child.UpdatePlay(true, true, false);
            }
        }
        private void DisposeFlowControl()
        {
            this.m_FlowControl?.Dispose();
        }
    }
}
