/*
 * Drives a cover-flow games screen: it chooses a list of games, fills a FlowControl carousel with
 * them, and loads the details, images, background and music for whichever game is selected. Init
 * sets the filter or platform and calls LoadGames. LoadGames does the carousel work through
 * Threading.Invoke and assigns SelectedGame, and that assignment starts a details load.
 * LoadDetails compares its instance token with detailsInstance before each step and stops once
 * they differ; OnEnter and OnEscape reset the token to Guid.Empty. Input handlers either move the
 * carousel or, while IndexActive is set, move through a horizontal letter index whose selection
 * can jump the carousel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using Unbroken.ValtaLor.Windows.Transitions;
using System.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Platform = Unbroken.ValtaLor.Windows.Data.Platform;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Shows Game objects directly in a FlowControl carousel rather than in per-game view models,
    /// and adds a letter index strip that is opened with Down and closed with Up.
    /// </summary>
    public class CoverFlowWithDetailsGamesViewModel : GamesViewModelBase
    {
        /// <summary>
        /// The index entries are built by MainViewModel.CreateIndex, which also supplies the
        /// starting value of _indexVisibility. The view model subscribes to its own
        /// SelectedIndexChanged event, so every change of the index selection, whether from the
        /// getter, the setter or IndexActive, passes through OnSelectedIndexChanged.
        /// </summary>
        public CoverFlowWithDetailsGamesViewModel(FilterType filterType, Platform platform)
            : base(filterType, platform)
        {
            Index = MainViewModel.CreateIndex(
                (text, action) => new HorizontalMenuItemViewModel(text, action),
                out _indexVisibility,
                true
            );

            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        /// <summary>
        /// Set once by Dispose. After that the FlowControl getter returns null, so every caller
        /// that null-checks the control skips its work.
        /// </summary>
        private bool _disposed;
        private FlowControl _flowControl;
        private Image _filterLogo;

        /// <summary>
        /// Holds the number of games LoadGames found. A list with no games leaves it at 0 even
        /// though the "no games" placeholder is still shown.
        /// </summary>
        private int _Count;
        public override int Count => _Count;

        /// <summary>
        /// Finds the carousel by the name "FlowControl" inside the attached view's content and
        /// caches it. Until a view is attached the lookup yields null and is not cached, so it is
        /// tried again on the next read.
        /// </summary>
        protected FlowControl FlowControl
        {
            get
            {
                if (_disposed) return null;

                if (_flowControl is null)
                {
                    var contentControl = ((View as UserControl)?.Content as FrameworkElement);

                    _flowControl = contentControl?.FindName("FlowControl") as FlowControl;

                    return _flowControl;
                }

                return _flowControl;
            }
        }

        /// <summary>
        /// Null when no game is selected. It reads the field directly, so it raises no notification
        /// of its own.
        /// </summary>
        public string GameTitle => _selectedGame?.Title;

        /// <summary>
        /// A new factory is built on every read. The 3D model cover flow is used when the theme
        /// setting asks for it, and also when no theme-specific BigBox settings can be found,
        /// because the flag then defaults to true.
        /// </summary>
        public CoverFactoryBase CoverFactory
        {
            get
            {
                bool flag;

                if (Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings() is BigBoxSettings bigBoxSettings)
                {
                    flag = bigBoxSettings.Use3dModelCoverFlow;
                }
                else
                {
                    flag = true;
                }

                return flag ? new FlowModelFactory(true) : new BoxArtCoverFactory();
            }
        }

        /// <summary>
        /// Each read also stores the selector in detailsTransitionSelector, which lets
        /// SetSelectorDirections reverse its direction later.
        /// </summary>
        public override TransitionSelector GameDetailsTransitionSelector
        {
            get
            {
                return detailsTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().GameCoverFlowDetailsTransition);
            }
        }

        public Color BackgroundFadeColor
        {
            get
            {
                // Turns the theme's BackgroundFade percentage into the alpha of black, and the
                // cast truncates the result. For example, 40 gives 40 / 100 * 255 = 102, and 50
                // gives 127.5, which becomes 127.
                return Color.FromArgb((byte)((double)Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).BackgroundFade / 100.0 * 255.0), 0, 0, 0);
            }
        }

        public string FilterLogoPath { get; set; }

        public Visibility FilterTitleVisibility { get; set; }

        public Visibility FilterLogoVisibility { get; set; }

        private Visibility _indexVisibility;
        /// <summary>
        /// Raises a change notification only when the value actually changes. Init sets it and then
        /// notifies again explicitly.
        /// </summary>
        public Visibility IndexVisibility
        {
            get { return _indexVisibility; }
            set
            {
                if (_indexVisibility != value)
                {
                    _indexVisibility = value;
                    NotifyOfPropertyChange(() => IndexVisibility);
                }
            }
        }

        private bool _indexActive;
        public override bool IndexActive
        {
            get { return _indexActive; }
            set
            {
                if (_indexActive != value)
                {
                    // When the index opens, it highlights the entry for the current game: the star
                    // for a favourite sorted first, else the title's first letter uppercased, else
                    // "#". The event carries InitialSelection = true so OnSelectedIndexChanged does not move the
                    // carousel.
                    if (value)
                    {
                        var selectedGame = SelectedGame;

                        if (selectedGame != null)
                        {
                            PropertyChangedBase index = null;

                            // The star entry is only a target when favourites are sorted first,
                            // because only then do favourites form a block at the front of the
                            // carousel.
                            if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst && selectedGame.Favorite)
                            {
                                index = Index.FirstOrDefault(i => ((i as HorizontalMenuItemViewModel)?.Text == "★"));
                            }
                            else
                            {
                                // Matches the uppercased first character of the sort title, so
                                // "zelda" highlights "Z". When no entry has that text, the "#"
                                // entry is used, and when neither exists nothing is highlighted.
                                index = Index.FirstOrDefault(i => ((i as HorizontalMenuItemViewModel)?.Text == selectedGame.SortTitleOrTitle.Substring(0, 1).ToUpper()))
                                ?? Index.FirstOrDefault(i => ((i as HorizontalMenuItemViewModel)?.Text == "#"));
                            }

                            if (index != null)
                            {
                                // Writes the backing field instead of the setter, so the event
                                // carries InitialSelection = true rather than the setter's false.
                                _selectedIndex = index;
                                NotifyOfPropertyChange(() => SelectedIndex);
                                SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(true));
                            }
                        }
                    }

                    // _indexActive is assigned last. While the highlight step above runs,
                    // IndexActive still reads the old value.
                    IndexVisibility = (value ? Visibility.Visible : Visibility.Collapsed);
                    _indexActive = value;
                }
            }
        }

        private BindableCollection<PropertyChangedBase> _Index;
        public BindableCollection<PropertyChangedBase> Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        private PropertyChangedBase _selectedIndex;
        /// <summary>
        /// On the first read with a non-empty index, the first entry is chosen and the event is
        /// raised as an initial selection. A plain read therefore never moves the carousel. When
        /// Index is null, the getter returns null.
        /// </summary>
        public PropertyChangedBase SelectedIndex
        {
            get
            {
                if (Index != null)
                {
                    if (_selectedIndex == null &&
                        Index.Count > 0)
                    {
                        _selectedIndex = Index[0];
                        SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(true));
                        return _selectedIndex;
                    }

                    return _selectedIndex;
                }

                return null;
            }
            set
            {
                // The test is by reference, so choosing the entry that is already selected raises
                // no notification and no event.
                if (_selectedIndex == value)
                {
                    return;
                }

                // A user-driven change raises the event with InitialSelection = false, which makes
                // OnSelectedIndexChanged jump the carousel.
                _selectedIndex = value;
                NotifyOfPropertyChange(() => SelectedIndex);
                SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(false));
            }
        }

        private Game _selectedGame;
        /// <summary>
        /// Every assignment marks navigation as in progress and starts a details load, even for the
        /// game that is already selected. That is why the movement handlers compare a candidate
        /// with SelectedGame before they assign it.
        /// </summary>
        public override Game SelectedGame
        {
            get => _selectedGame;

            set
            {
                _selectedGame = value;

                NavigationInProgress = true;

                // RefreshGame passes 0 here instead of 850 when it reloads the details for the
                // same game.
                LoadSelectedGameDetails(850);

                NotifyOfPropertyChange(() => SelectedGame);
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> SelectedIndexChanged;

        /// <summary>
        /// Runs only for user-driven index changes, meaning events with InitialSelection = false.
        /// It works out a carousel position for the chosen entry, selects it, and updates
        /// SelectedGame only when the game under the carousel changes.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (!e.InitialSelection)
            {
                var selectedItem = SelectedIndex;

                if (selectedItem is HorizontalMenuItemViewModel menuItem)
                {
                    Threading.Invoke(() =>
                    {
                        var rowIndex = 0;

                        switch (menuItem.Text)
                        {
                            // Row 0 is the start of the carousel, where favourites sit when they
                            // are sorted first.
                            case "★":
                                rowIndex = 0;
                                break;
                            // The search and filter entries leave the carousel where it is.
                            // OnEnter opens their popups instead.
                            case "🔎":
                                return;
                            case "☷":
                                return;
                            default:
                                {
                                    var flowControl = FlowControl;

                                    if (flowControl?.Items != null)
                                    {
                                        var found = false;

                                        // First pass: takes the first key whose game's sort title
                                        // compares, ignoring case, as greater than or equal to the
                                        // letter. When favourites are sorted first it skips
                                        // favourites, because they sit out of alphabetical order
                                        // at the front. For example, with the letter "M" and
                                        // non-favourites "Asteroids", "Mario" and "Zork", the key
                                        // for "Mario" is chosen.
                                        foreach (int index in flowControl.Items.Keys.Where(li => (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst || !flowControl.Items[li].Game.Favorite) && string.Compare(flowControl.Items[li].Game.SortTitleOrTitle, menuItem.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                                        {
                                            rowIndex = index;
                                            found = true;

                                            break;
                                        }

                                        // Second pass, used when no non-favourite qualified:
                                        // favourites are included as well. If this also finds
                                        // nothing, rowIndex stays 0.
                                        if (!found)
                                        {
                                            foreach (int index in flowControl.Items.Keys.Where(li => string.Compare(flowControl.Items[li].Game.SortTitleOrTitle, menuItem.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                                            {
                                                rowIndex = index;

                                                break;
                                            }
                                        }
                                    }

                                    break;
                                }
                        }

                        // Both this read and the earlier one go through the FlowControl getter, so
                        // a disposed view model does nothing here.
                        var flowControlItem = FlowControl?.SelectIndex(rowIndex);

                        if (flowControlItem != null && flowControlItem.Game != SelectedGame)
                        {
                            SelectedGame = flowControlItem.Game;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Returns one random image path for the selected game, of the named type. The type is
        /// matched first by its length and then by one character before the full string is
        /// compared. For example, "3D Boxes" and "Marquees" both have 8 characters and are told
        /// apart by index 3 ('B' against 'q'). An unknown type gives null, and with updateModel
        /// set, ImagePath is overwritten even with that null.
        /// </summary>
        public override string UpdateImage(string imageType, bool updateModel = true)
        {
            if (_selectedGame != null)
            {
                string path = null;

                if (imageType != null)
                {
                    switch (imageType.Length)
                    {
                        case 5:
                            switch (imageType[0])
                            {
                                case 'B':
                                    if (imageType == "Boxes")
                                    {
                                        // ShowBack switches "Boxes" and "Carts" to their back
                                        // images. The other types ignore it.
                                        path = _selectedGame.ShowBack ? _selectedGame.GetActualRandomBackImage() : _selectedGame.GetActualRandomFrontImage();
                                    }
                                    break;
                                case 'C':
                                    if (imageType == "Carts")
                                    {
                                        path = _selectedGame.ShowBack ? _selectedGame.GetActualRandomCartBackImage() : _selectedGame.GetActualRandomCartFrontImage();
                                    }
                                    break;
                            }

                            break;
                        case 8:
                            switch (imageType[3])
                            {
                                case 'B':
                                    if (imageType == "3D Boxes")
                                    {
                                        path = _selectedGame.GetActualRandom3dImage();
                                    }
                                    break;
                                case 'q':
                                    if (imageType == "Marquees")
                                    {
                                        path = _selectedGame.GetActualRandomMarqueeImage();
                                    }
                                    break;
                                case 'C':
                                    if (imageType == "3D Carts")
                                    {
                                        path = _selectedGame.GetActualRandomCart3dImage();
                                    }
                                    break;
                            }
                            break;
                        case 11:
                            switch (imageType[0])
                            {
                                case 'C':
                                    if (imageType == "Clear Logos")
                                    {
                                        path = _selectedGame.GetRandomImageFilePath("Clear Logo");
                                    }
                                    break;
                                case 'S':
                                    if (imageType == "Screenshots")
                                    {
                                        path = _selectedGame.GetActualRandomScreenshotImage();
                                    }
                                    break;
                            }
                            break;
                        case 13:
                            if (imageType == "Steam Banners")
                            {
                                path = _selectedGame.GetRandomImageFilePath("Steam Banner");
                            }
                            break;
                    }
                }

                if (updateModel)
                {
                    ImagePath = path;
                }

                return path;
            }

            // With no game selected, ImagePath is left as it is and null is returned.
            return null;
        }

        /// <summary>
        /// Builds everything the screen shows for the selected game, step by step. Before each step
        /// it rechecks the token, and at two points it rechecks that this view is still the active
        /// non-popup view. Any mismatch stops the run, so a newer selection or a navigation away
        /// takes over from a stale load.
        /// </summary>
        protected override void LoadDetails(Guid instance)
        {
            if (detailsInstance != instance) return;

            if (_selectedGame != null)
            {
                if (App.MainViewModel.NonPopupActiveViewModel != this)
                    return;

                Culture.ApplySavedCulture();

                ActiveGame = _selectedGame;

                if (detailsInstance != instance) return;

                App.MarqueeViewModel?.SelectGame(_selectedGame);

                if (detailsInstance != instance) return;

                UpdateImage(GetImageType());

                if (detailsInstance != instance) return;

                // The previous details view model is handed to DelayDispose before a new one
                // replaces it.
                DelayDispose(GameDetailsViewModel);

                // The two-column details layout is used unless the instance is one of the three
                // HorizontalWheel games view models.
                if ((this as HorizontalWheel1GamesViewModel) == null &&
                    (this as HorizontalWheel2GamesViewModel) == null &&
                    (this as HorizontalWheel3GamesViewModel) == null)
                {
                    GameDetailsViewModel = new TwoColumnGameDetailsViewModel(_selectedGame, this.filterType);
                }
                else
                {
                    GameDetailsViewModel = new GameDetailsViewModel(_selectedGame, this.filterType);
                }

                if (detailsInstance != instance) return;

                OnPluginSelectionChanged(this.filterType, name, platform, _selectedGame);

                if (detailsInstance != instance) return;

                videoPath = _selectedGame.GetVideoPath(false);

                if (detailsInstance != instance) return;

                var screenshots = _selectedGame.GetAllScreenshotImages().ToList();

                // While the window is inactive, backgrounds are built with a null video path, so only the
                // screenshot shows, and music is stopped.
                var mainWindowActive = State.MainWindowActive;

                if (detailsInstance != instance) return;

                if (App.MainViewModel.NonPopupActiveViewModel != this) return;

                var screenshot = screenshots.Count > 0 ? screenshots[0] : null;

                var psettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

                // The && binds before the ||. Music stops when a video exists and music is not
                // preferred over video audio, or whenever the window is inactive. Otherwise it
                // stops, and OnMusicStopped runs, only when list autoplay is off or the game has
                // no music file.
                if (!string.IsNullOrEmpty(videoPath) && !psettings.PrioritizeMusicOverVideoAudio || !mainWindowActive)
                {
                    Music.StopAndResumeBackground();
                }
                else if (!psettings.AutoPlayMusicGamesList || string.IsNullOrEmpty(_selectedGame.GetMusicPath()))
                {
                    Music.StopAndResumeBackground();
                    OnMusicStopped();
                }

                if (detailsInstance != instance) return;

                // With theme background videos on and a video present, the video becomes the
                // BackgroundViewModel. In every other case the video, or only the screenshot, goes
                // into ImageVideoViewModel.
                if (Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).GamesUseBackgroundVideos && !string.IsNullOrEmpty(videoPath))
                {
                    if (mainWindowActive)
                    {
                        // With the "VLC" engine the old models are released and the new one is
                        // created inside the image-loaded callback and then given the image and
                        // video through Init. Other engines release the old models first and build
                        // the new one from the loaded image in its constructor.
                        if (psettings.VideoPlaybackEngine == "VLC")
                        {
                            ImageLoader.Enqueue(screenshot, item =>
                            {
                                DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                                DelayDispose(this.BackgroundViewModel as Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel);
                                var backgroundVideo = new Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel(false);
                                this.BackgroundViewModel = backgroundVideo;
                                backgroundVideo.Init(item, videoPath);
                            });
                        }
                        else
                        {
                            DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                            DelayDispose(this.BackgroundViewModel as Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel);
                            ImageLoader.Enqueue(screenshot, item => this.BackgroundViewModel = new Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel(item, videoPath, false));
                        }
                    }
                    else
                    {
                        if (psettings.VideoPlaybackEngine == "VLC")
                        {
                            ImageLoader.Enqueue(screenshot, item =>
                            {
                                DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                                DelayDispose(this.BackgroundViewModel as Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel);
                                var backgroundVideo = new Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel(false);
                                this.BackgroundViewModel = backgroundVideo;
                                backgroundVideo.Init(item, null);
                            });
                        }
                        else
                        {
                            DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                            DelayDispose(this.BackgroundViewModel as Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel);
                            ImageLoader.Enqueue(screenshot, item => this.BackgroundViewModel = new Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel(item, null, false));
                        }
                    }
                }
                else
                {
                    if (mainWindowActive)
                    {
                        if (psettings.VideoPlaybackEngine == "VLC")
                        {
                            ImageLoader.Enqueue(screenshot, item =>
                            {
                                DelayDispose(ImageVideoViewModel);
                                ImageVideoViewModel = new Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel(false);
                                ImageVideoViewModel.Init(item, videoPath);
                            });
                        }
                        else
                        {
                            DelayDispose(ImageVideoViewModel);
                            ImageLoader.Enqueue(screenshot, item => ImageVideoViewModel = new Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel(item, videoPath, false));
                        }
                    }
                    else
                    {
                        if (psettings.VideoPlaybackEngine == "VLC")
                        {
                            ImageLoader.Enqueue(screenshot, item =>
                            {
                                DelayDispose(ImageVideoViewModel);
                                ImageVideoViewModel = new Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel(false);
                                ImageVideoViewModel.Init(item, null);
                            });
                        }
                        else
                        {
                            DelayDispose(ImageVideoViewModel);
                            ImageLoader.Enqueue(screenshot, item => ImageVideoViewModel = new Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel(item, null, false));
                        }
                    }
                }

                if (detailsInstance != instance) return;

                // Loads a random background image path in all cases. It is only used below when no
                // background video took over BackgroundViewModel.
                backgroundPath = _selectedGame.GetActualRandomBackgroundImagePath(out var hasBackground);

                if (detailsInstance != instance) return;

                // The same condition as the video branch, negated, so exactly one of the two sets
                // BackgroundViewModel.
                if (!Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).GamesUseBackgroundVideos || string.IsNullOrEmpty(videoPath))
                {
                    ImageLoader.Enqueue(backgroundPath, item =>
                    {
                        DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                        DelayDispose(this.BackgroundViewModel as Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel);
                        this.BackgroundViewModel = new BackgroundViewModel(item);
                    });
                }

                if (detailsInstance != instance) return;

                // The clear logo is refreshed for every selection, separately from UpdateImage.
                ClearLogo = _selectedGame.GetRandomImageFilePath("Clear Logo");

                if (detailsInstance != instance) return;

                // Music is considered only when there is no video, or when music is preferred over
                // video audio. Otherwise it is stopped.
                if (string.IsNullOrEmpty(videoPath) || psettings.PrioritizeMusicOverVideoAudio)
                {
                    if (mainWindowActive)
                    {
                        // A pending skipMusic is consumed once and uses the details autoplay
                        // setting instead of the list one. If the same game's music is already
                        // playing manually, it is left running: the view is marked as playing and
                        // OnMusicStoppedHandler clears that when the music stops.
                        if (skipMusic)
                        {
                            skipMusic = false;

                            if (psettings.AutoPlayMusicGameDetails &&
                                !(Music.IsManuallyPlaying && Music.LastGame == _selectedGame))
                            {
                                // Any video is muted before music is forced to play, so the two do
                                // not play over each other.
                                ImageVideoViewModel?.Mute();

                                (this.BackgroundViewModel as Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel)?.Mute();

                                new PlayMusicMenuAction(_selectedGame, OnMusicPlaying, OnMusicStopped, true).ForcePlay();
                            }
                            else
                            {
                                if (Music.IsManuallyPlaying)
                                {
                                    OnMusicPlaying();

                                    Music.OnMusicStopped += OnMusicStoppedHandler;
                                }
                            }
                        }
                        else
                        {
                            // Outside the details flow, list autoplay decides. A game without a
                            // music file stops playback and resets the music state through
                            // OnMusicStopped.
                            if (psettings.AutoPlayMusicGamesList && !string.IsNullOrEmpty(_selectedGame.GetMusicPath()))
                            {
                                ImageVideoViewModel?.Mute();

                                (this.BackgroundViewModel as Unbroken.ValtaLor.Windows.ViewModels.ImageVideoViewModel)?.Mute();

                                new PlayMusicMenuAction(_selectedGame, OnMusicPlaying, OnMusicStopped, true).ForcePlay(); 
                            }
                            else
                            {
                                Music.StopAndResumeBackground();
                                OnMusicStopped();
                            }
                        }
                    }
                    else
                    {
                        Music.StopAndResumeBackground();
                    }
                }
                else
                {
                    Music.StopAndResumeBackground();
                }

                if (detailsInstance != instance) return;

                // Blocks the thread running LoadDetails for one second before the screen counts as
                // loaded. A ShowGameDetails call made during that time is stored in
                // gameDetailsDelayed and replayed just below.
                Thread.Sleep(1000);

                if (detailsInstance != instance) return;

                loaded = true;

                if (gameDetailsDelayed)
                {
                    gameDetailsDelayed = false;

                    Threading.InvokeFunc(() => ShowGameDetails());
                }
            }
        }

        /// <summary>
        /// Builds the sorted game list and fills the carousel. A plain platform is filtered here
        /// against all games. A playlist supplies its own games, and only search, filters and
        /// favourite ordering are applied to them. The non-platform filter types go through
        /// GetGames. The carousel work is queued through Threading.Invoke, and _Count is assigned
        /// afterwards.
        /// </summary>
        private void LoadGames(string searchQuery, Unbroken.ValtaLor.Windows.Data.Playlist filters)
        {
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            if (filterType == FilterType.Platform)
            {
                List<Game> games;

                var playlist = platform as Unbroken.ValtaLor.Windows.Data.Playlist;

                if (playlist == null)
                {
                    // Platform names are compared case-insensitively. Each Hide/Show setting
                    // removes its category only when it is on, so with every setting at its
                    // default-off value only the search and platform tests filter.
                    games = Root.DataManager.Games.Values.Cast<Game>()
                        .Where(game => (string.IsNullOrEmpty(searchQuery) || Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound(searchQuery, game, !Root.DataManager.Settings.UseOldSearchSyntax))
                            && string.Equals(game.Platform, platform?.Name, StringComparison.OrdinalIgnoreCase)
                            && (settings.ShowHiddenGames || !game.Hide)
                            && (settings.ShowBrokenGames || !game.Broken)
                            && (!settings.HideGamesMissingVideos || !game.MissingVideo)
                            && (!settings.HideGamesMissingClearLogoImage || !game.MissingClearLogoImage)
                            && (!settings.HideGamesMissingScreenshotImage || !game.MissingScreenshotImage)
                            && (!settings.HideGamesMissingBackgroundImage || !game.MissingBackgroundImage)
                            && (!settings.HideGamesMissingBoxFrontImage || !game.MissingBoxFrontImage))
                        .ToList();

                    if (filters != null)
                    {
                        // The filters' AutoFilter runs after the settings filters and before
                        // sorting.
                        games = filters.AutoFilter(games).ToList();
                    }

                    games = settings.ShowFavoritedGamesFirst
                        ? games.OrderByDescending(game => game.Favorite).ThenBy(game => game.SortTitleOrTitle).ToList()
                        : games.OrderBy(game => game.SortTitleOrTitle).ToList();
                }
                else
                {
                    games = playlist.GetGames(true, settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage)
                        .Where(game => string.IsNullOrEmpty(searchQuery) || Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound(searchQuery, game, !Root.DataManager.Settings.UseOldSearchSyntax))
                        .ToList();

                    if (filters != null)
                    {
                        games = filters.AutoFilter(games).ToList();
                    }

                    // Playlist order is kept. OrderByDescending is a stable sort, so favourites
                    // move to the front and each group keeps the playlist's order.
                    games = settings.ShowFavoritedGamesFirst ? games.OrderByDescending(game => game.Favorite).ToList() : games;
                }

                Threading.Invoke(() =>
                {
                    var flowControl = FlowControl;
                    if (flowControl == null)
                    {
                        return;
                    }

                    // Removing before adding keeps repeated LoadGames calls from attaching the
                    // handlers twice.
                    flowControl.IndexUpdatedFromMouse -= FlowControl_IndexUpdatedFromMouse;
                    flowControl.IndexUpdatedFromMouse += FlowControl_IndexUpdatedFromMouse;
                    flowControl.MouseClick -= FlowControl_MouseClick;
                    flowControl.MouseClick += FlowControl_MouseClick;

                    // In the platform path, the three HorizontalWheel view models keep whatever
                    // image type their control already has. The non-platform path sets it whenever
                    // it is still null.
                    if ((this as HorizontalWheel1GamesViewModel) == null &&
                        (this as HorizontalWheel2GamesViewModel) == null &&
                        (this as HorizontalWheel3GamesViewModel) == null)
                    {
                        if (flowControl.ImageType == null)
                        {
                            flowControl.ImageType = GetImageType();
                        }
                    }

                    if (games.Count == 0)
                    {
                        ShowNoGamesFound(flowControl);
                        return;
                    }

                    Game firstGame = null;
                    var index = 0;
                    var count = games.Count;

                    foreach (var game in games)
                    {
                        if (firstGame == null)
                        {
                            firstGame = game;
                        }

                        // Each item gets its position and the total count. The keys from 0 to
                        // count - 1 are what OnSelectedIndexChanged and SelectIndex work with.
                        flowControl.Add(index, game, count);
                        index++;
                    }

                    // Resumes on the platform's last played game when it is among the loaded
                    // games, using its position in the same list that filled the carousel.
                    // Otherwise the first game is selected.
                    var lastGame = string.IsNullOrEmpty(platform.LastGameId) ? null : games.FirstOrDefault(g => platform.LastGameId == g?.Id);

                    if (lastGame != null)
                    {
                        SelectedGame = lastGame;
                        flowControl.SelectIndex(games.IndexOf(lastGame));
                        return;
                    }

                    SelectedGame = firstGame;
                    flowControl.SelectIndex(0);
                });

                _Count = games.Count;

                return;
            }

            // Non-platform lists never resume a last game. They always start at position 0.
            var allGames = GetGames(filterType, name, searchQuery, filters).ToList();

            Threading.Invoke(() =>
            {
                var flowControl = FlowControl;
                if (flowControl == null)
                {
                    return;
                }

                flowControl.IndexUpdatedFromMouse -= FlowControl_IndexUpdatedFromMouse;
                flowControl.IndexUpdatedFromMouse += FlowControl_IndexUpdatedFromMouse;
                flowControl.MouseClick -= FlowControl_MouseClick;
                flowControl.MouseClick += FlowControl_MouseClick;

                if (flowControl.ImageType == null)
                {
                    flowControl.ImageType = GetImageType();
                }

                // Sorted by sort title, with favourites first when that setting is on. The
                // playlist's own order is not kept in this path.
                var sortedGames = settings.ShowFavoritedGamesFirst
                    ? allGames.OrderByDescending(game => game.Favorite).ThenBy(game => game.SortTitleOrTitle).ToList()
                    : allGames.OrderBy(game => game.SortTitleOrTitle).ToList();

                if (sortedGames.Count == 0)
                {
                    ShowNoGamesFound(flowControl);
                    return;
                }

                var index = 0;
                var count = sortedGames.Count;

                foreach (var game in sortedGames)
                {
                    if (index == 0)
                    {
                        // SelectedGame is set before the carousel items exist, so the details load
                        // for the first game starts while the carousel is still being filled.
                        SelectedGame = game;
                    }

                    flowControl.Add(index++, game, count);
                }

                flowControl.SelectIndex(0);
            });

            _Count = allGames.Count;
        }

        /// <summary>
        /// Shows a single placeholder game titled with the localized "no games" text and with an
        /// empty platform. Setting loaded directly lets Enter act at once instead of being
        /// deferred.
        /// </summary>
        private void ShowNoGamesFound(FlowControl flowControl)
        {
            var noGames = new Game
            {
                Title = Unbroken.ValtaLor.Properties.Strings.LabelNoGamesWereFound,
                Platform = string.Empty
            };

            flowControl.Add(0, noGames, 1);
            SelectedGame = noGames;
            flowControl.SelectIndex(0);
            loaded = true;
        }

        public override void Init(FilterType newFilterType, string newName, string searchQuery, Unbroken.ValtaLor.Windows.Data.Playlist filters)
        {
            // PlatformTitle is set only for the platform filter type. Other filter types clear it.
            PlatformTitle = (newFilterType == FilterType.Platform ? newName : null);
            SearchQuery = searchQuery;
            Filters = filters;

            // The title is uppercased in the current culture, and only when the theme shows list
            // titles. Filter lists never show a logo.
            FilterTitle = (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowGamesListTitle ? newName.ToUpper(CultureInfo.CurrentCulture) : null);
            FilterLogoPath = null;
            FilterLogoVisibility = Visibility.Collapsed;
            FilterTitleVisibility = Visibility.Visible;

            NotifyOfPropertyChange(() => FilterTitle);
            NotifyOfPropertyChange(() => FilterTitleVisibility);
            NotifyOfPropertyChange(() => FilterLogoVisibility);

            // filterType and name are read by LoadGames, so they must be assigned before it is
            // called.
            filterType = newFilterType;
            name = newName;

            LoadGames(searchQuery, filters);

            IndexVisibility = Visibility.Collapsed;
            // Both the visibility and the active flag are reset after the games load, so a new
            // list always starts with the index closed.
            IndexActive = false;

            NotifyOfPropertyChange(() => IndexVisibility);
        }

        public override void Init(Unbroken.ValtaLor.Windows.Data.Platform newPlatform, string searchQuery, Unbroken.ValtaLor.Windows.Data.Playlist filters)
        {
            var bigBoxTheming = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            PlatformTitle = newPlatform.Name;
            SearchQuery = searchQuery;
            Filters = filters;

            // When platform clear logos are enabled and a logo path exists, the logo is shown and
            // the title is hidden. Otherwise the title is shown.
            FilterLogoPath = (bigBoxTheming.GamesListPlatformClearLogos ? newPlatform.GetBigBoxPlatformRandomClearLogoImagePath() : null);
            FilterTitle = (bigBoxTheming.ShowGamesListTitle ? newPlatform.NestedName.ToUpper(CultureInfo.CurrentCulture) : null);

            if (!string.IsNullOrEmpty(FilterLogoPath))
            {
                FilterLogoVisibility = Visibility.Visible;
                FilterTitleVisibility = Visibility.Collapsed;
            }
            else
            {
                FilterLogoVisibility = Visibility.Collapsed;
                FilterTitleVisibility = Visibility.Visible;
            }

            LoadFilterLogo();

            NotifyOfPropertyChange(() => FilterTitle);
            NotifyOfPropertyChange(() => FilterTitleVisibility);
            NotifyOfPropertyChange(() => FilterLogoVisibility);

            // LoadGames takes the platform path only when filterType is Platform and platform
            // holds the new value, so both are assigned first.
            filterType = FilterType.Platform;
            platform = newPlatform;

            LoadGames(searchQuery, filters);
        }

        /// <summary>
        /// Per-game view models are not used by this view, so any caller that asks for one gets an
        /// exception.
        /// </summary>
        protected override GameViewModelBase GetNewGameViewModel(Game game)
        {
            throw new InvalidOperationException("Unsupported for the CoverFlowWithDetailsGamesView.");
        }

        /// <summary>
        /// Before the screen counts as loaded, the request is stored and true is returned;
        /// LoadDetails replays it later. If a request is already pending, or no game is selected,
        /// it returns false. Otherwise it stops music and video before navigating to the game.
        /// </summary>
        public override bool ShowGameDetails()
        {
            if (!gameDetailsDelayed)
            {
                if (!loaded)
                {
                    gameDetailsDelayed = true;

                    return true;
                }

                if (_selectedGame == null)
                    return false;

                Music.StopAndResumeBackground();
                OnMusicStopped();

                PauseVideo();

                App.MainViewModel.ShowGame(_selectedGame, filterType, platform);

                return true;
            }

            return false;
        }

        /// <summary>
        /// While the index is open, the search entry opens the search popup and the filter entry
        /// opens the filter popup with the current Filters. Any other entry just closes the index,
        /// because selecting it has already moved the carousel. Outside the index, the game's
        /// details screen is opened, or the game is played directly when the details screen is set
        /// to be skipped.
        /// </summary>
        public override bool OnEnter()
        {
            if (IndexActive)
            {
                {
                    var h = SelectedIndex as HorizontalMenuItemViewModel;
                    if (h != null && h.Text == "🔎")
                    {
                        IndexActive = false;
                        App.MainViewModel.ShowSearchPopup();
                        return true;
                    }
                }

                {
                    var h = SelectedIndex as HorizontalMenuItemViewModel;
                    if (h != null && h.Text == "☷")
                    {
                        IndexActive = false;
                        var f = Filters;
                        App.MainViewModel.ShowFilterPopup(f);
                        return true;
                    }
                }

                IndexActive = false;

                return true;
            }

            if (_selectedGame != null)
            {
                // Clearing the token stops a running LoadDetails before it restarts music or video
                // after Enter.
                detailsInstance = Guid.Empty;

                Music.StopAndResumeBackground();
                OnMusicStopped();

                PauseVideo();

                if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().SkipGameDetailsScreen)
                {
                    App.MainViewModel.ShowGame(_selectedGame, filterType, platform);

                    return true;
                }
                else
                {
                    Play();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Closes the index if it is open. Otherwise it leaves the list and returns true, unless
        /// the backing-out rules in the following comments stop it and it returns false. With no
        /// game selected it returns false.
        /// </summary>
        public override bool OnEscape(bool held)
        {
            if (IndexActive)
            {
                IndexActive = false;

                return true;
            }

            if (SelectedGame == null)
            {
                return false;
            }

            // If held mode is required to back "off" of secondary menu items (CoverFlow Details), then
            // don't return back. Unless we arrived here from the system menu, and the system menu is also
            // hold protected, in which case we can fall through here.
            var arrivedFromSystemMenu = App.MainViewModel.GetNavigationManager().PreviousModelIsSystemMenu;

            var mustHoldToTravelBack = (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings()?.RequireHoldToBackToSystem ?? false);

            // Don't do routine if hold required and not held.
            // Do anway if held, if hold not required, or if the correct menu.
            if (!(arrivedFromSystemMenu && !held) || !mustHoldToTravelBack)
            {
                detailsInstance = Guid.Empty;

                // Pending flow video and image work is cleared so that leaving does not keep
                // loading images for this list.
                FlowVideo.ClearLoadingQueue();
                FlowImageManager.EmptyWorkerQueues();
                ThumbnailManager.EmptyWorkerQueues();

                SaveLastGame();
                SetSelectorDirections(true);
                Music.StopAndResumeBackground();
                OnMusicStopped();

                // Coming from the system menu only pauses the video, so it can continue. Any other
                // exit disposes it.
                if (!arrivedFromSystemMenu)
                {
                    DisposeVideo(true);
                }
                else
                {
                    PauseVideo();
                }

                DelayDispose(imageVideoView);
                DelayDispose(backgroundVideoView);

                // The hold-protected path goes to the system view instead of stepping back through
                // navigation.
                if (arrivedFromSystemMenu && mustHoldToTravelBack)
                {
                    App.MainViewModel.ShowSystem(false);
                }
                else
                {
                    App.MainViewModel.Back();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves right as a non-exclusive press and plays the move sound only when the carousel or
        /// index actually moved. Outside attract mode, taps always play the sound and held input
        /// plays it only if PlayMoveWhileInputHeld is set. In attract mode, PlayMoveInAttractMode
        /// decides. When no theme settings exist, the global settings are used.
        /// </summary>
        public override void OnMoveNext(bool held)
        {
            if (OnRight(held, false))
            {
                var _bigboxsettings = (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings());

                if (!Root.StateManager.IsBigBoxInAttractMode)
                {
                    if (held)
                    {
                        if (_bigboxsettings?.PlayMoveWhileInputHeld == true)
                        {
                            App.MainViewModel.Sound.PlayMove();
                        }
                    }
                    else
                    {
                        App.MainViewModel.Sound.PlayMove();
                    }
                }
                else if (_bigboxsettings?.PlayMoveInAttractMode == true)
                {
                    App.MainViewModel.Sound.PlayMove();
                }
            }
        }

        /// <summary>
        /// Mirrors OnMoveNext for the left direction, with the same sound rules.
        /// </summary>
        public override void OnMovePrevious(bool held)
        {
            if (OnLeft(held, false))
            {
                var _bigboxsettings = (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings());

                if (!Root.StateManager.IsBigBoxInAttractMode)
                {
                    if (!held)
                    {
                        App.MainViewModel.Sound.PlayMove();
                    }
                    else if (_bigboxsettings?.PlayMoveWhileInputHeld == true)
                    {
                        App.MainViewModel.Sound.PlayMove();
                    }
                }
                else if (_bigboxsettings?.PlayMoveInAttractMode == true)
                {
                    App.MainViewModel.Sound.PlayMove();
                }
            }
        }

        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            // Only a plain Up press closes the index. Up does nothing else on this screen.
            if (onlyUpPressed && IndexActive)
            {
                IndexActive = false;
                return true;
            }

            return false;
        }

        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            // Only a plain Down press opens the index, which through IndexActive highlights the
            // entry for the current game.
            if (onlyDownPressed && !IndexActive)
            {
                IndexActive = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Outside attract mode, left moves closer together than 80 ms after the previous one are
        /// ignored.
        /// </summary>
        protected DateTime lastLeftTime = DateTime.Now;
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            if (Unbroken.ValtaLor.Plugins.PluginHelper.StateManager.IsBigBoxInAttractMode || DateTime.Now.Subtract(lastLeftTime).TotalMilliseconds >= 80)
            {
                if (!IndexActive)
                {
                    SetSelectorDirections(true);
                    var moved = false;

                    Threading.Invoke(() =>
                    {
                        Game candidate = null;

                        var flowControl = FlowControl;
                        if (flowControl != null)
                        {
                            // The animation lasts as long as the time since the last left move.
                            // For example, presses 120 ms apart animate over 120 ms, so faster
                            // repeats scroll faster.
                            flowControl.AnimationDuration = TimeSpan.FromMilliseconds(DateTime.Now.Subtract(lastLeftTime).TotalMilliseconds);
                            candidate = flowControl.MoveLeft(held);
                        }

                        if (candidate != null && candidate != SelectedGame)
                        {
                            NavigationDirection = new Point(-1, 0);
                            SelectedGame = candidate;

                            moved = true;
                        }
                    });

                    lastLeftTime = DateTime.Now;

                    // moved is read after Threading.Invoke returns, and it is true only when a
                    // different game was selected.
                    return moved;
                }
                else
                {
                    // In the index, moving left from the first entry wraps to the last one on a
                    // tap. Held input stops at the edge and returns false.
                    int index = Index.IndexOf(SelectedIndex);
                    if (index > 0)
                    {
                        SelectedIndex = Index[index - 1];

                        return true;
                    }
                    else
                    {
                        if (held)
                        {
                            return false;
                        }
                        else
                        {
                            SelectedIndex = Index[Index.Count - 1];

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same 80 ms throttle as lastLeftTime, kept separately for right moves.
        /// </summary>
        protected DateTime lastRightTime = DateTime.Now;
        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (Unbroken.ValtaLor.Plugins.PluginHelper.StateManager.IsBigBoxInAttractMode || DateTime.Now.Subtract(lastRightTime).TotalMilliseconds >= 80)
            {
                if (!IndexActive)
                {
                    SetSelectorDirections(false);

                    var moved = false;

                    Threading.Invoke(() =>
                    {
                        Game candidate = null;

                        if (FlowControl != null)
                        {
                            FlowControl.AnimationDuration = TimeSpan.FromMilliseconds(DateTime.Now.Subtract(lastRightTime).TotalMilliseconds);
                            candidate = FlowControl?.MoveRight(held);
                        }

                        if (candidate != null && candidate != SelectedGame)
                        {
                            NavigationDirection = new Point(1, 0);
                            SelectedGame = candidate;

                            moved = true;
                        }
                    });

                    lastRightTime = DateTime.Now;

                    return moved;
                }
                else
                {
                    // In the index, moving right from the last entry wraps to the first one on a
                    // tap. Held input stops at the edge.
                    int index = Index.IndexOf(SelectedIndex);
                    if (index < Index.Count - 1)
                    {
                        SelectedIndex = Index[index + 1];

                        return true;
                    }
                    else
                    {
                        if (held)
                        {
                            return false;
                        }
                        else
                        {
                            SelectedIndex = Index[0];

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        protected DateTime lastPageDownTime = DateTime.Now;
        public override bool OnPageDown()
        {
            // Uses the same 80 ms throttle outside attract mode. Unlike left and right moves, it
            // does not change the animation duration and does not set NavigationDirection.
            if (!Unbroken.ValtaLor.Plugins.PluginHelper.StateManager.IsBigBoxInAttractMode && DateTime.Now.Subtract(lastPageDownTime).TotalMilliseconds < 80) return false;

            lastPageDownTime = DateTime.Now;

            SetSelectorDirections(false);

            var moved = false;

            Threading.Invoke(() =>
            {
                var candidate = FlowControl?.PageDown();

                if (candidate != null && candidate != SelectedGame)
                {
                    SelectedGame = candidate;

                    moved = true;
                }
            });

            return moved;
        }

        protected DateTime lastPageUpTime = DateTime.Now;
        public override bool OnPageUp()
        {
            if (!Unbroken.ValtaLor.Plugins.PluginHelper.StateManager.IsBigBoxInAttractMode && DateTime.Now.Subtract(lastPageUpTime).TotalMilliseconds < 80) return false;
            lastPageUpTime = DateTime.Now;

            SetSelectorDirections(true);

            var moved = false;

            Threading.Invoke(() =>
            {
                var candidate = FlowControl?.PageUp();

                if (candidate != null && candidate != SelectedGame)
                {
                    SelectedGame = candidate;

                    moved = true;
                }
            });

            return moved;
        }

        /// <summary>
        /// Video is paused before the fullscreen image viewer opens for the selected game.
        /// </summary>
        public override void ViewImagesFullscreen()
        {
            if (_selectedGame != null)
            {
                PauseVideo();

                App.MainViewModel.ShowImages(_selectedGame, this);
            }
        }

        public override void Play()
        {
            if (_selectedGame == null)
            {
                return;
            }

            // PauseVideo and RefreshGame are handed to PlayGame as callbacks.
            App.MainViewModel.PlayGame(_selectedGame, null, () => PauseVideo(), () => RefreshGame(), null);
        }

        public override void FlipBox()
        {

        }

        public override void PlayMusic()
        {
            if (_selectedGame != null)
            {
                new PlayMusicMenuAction(_selectedGame, OnMusicPlaying, OnMusicStopped).ForcePlay();
            }
        }

        /// <summary>
        /// Reloads the selected game's details and then resumes the videos in the view. FlowVideo
        /// items resume only when their PlayVideo flag is set.
        /// </summary>
        public override void RefreshGame()
        {
            LoadSelectedGameDetails(0);

            Threading.Invoke(() =>
            {
                if (this.View is UserControl userControl)
                {
                    var exceptions = FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(userControl);
                    foreach (var item in exceptions)
                    {
                        item.ResumeVideo();
                    }

                    var toasts = FindVisualChildren<BigBox.Controls.VideoControl>(userControl);
                    foreach (var item in toasts)
                    {
                        item.ResumeVideo();
                    }

                    var flowVideos = FindVisualChildren<FlowVideo>(userControl);
                    foreach (var item in flowVideos)
                    {
                        if (item.PlayVideo)
                        {
                            item.UpdatePlay(true, true);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sets every forward/backward selector to the given direction, except the details
        /// selector, which gets the opposite direction.
        /// </summary>
        protected override void SetSelectorDirections(bool forward)
        {
            if (imageTransitionSelector is ForwardBackwardTransitionSelector) ((ForwardBackwardTransitionSelector)imageTransitionSelector).Forward = forward;
            if (backgroundTransitionSelector is ForwardBackwardTransitionSelector) ((ForwardBackwardTransitionSelector)backgroundTransitionSelector).Forward = forward;
            if (imageVideoTransitionSelector is ForwardBackwardTransitionSelector) ((ForwardBackwardTransitionSelector)imageVideoTransitionSelector).Forward = forward;
            if (detailsTransitionSelector is ForwardBackwardTransitionSelector) ((ForwardBackwardTransitionSelector)detailsTransitionSelector).Forward = !forward;
            if (listTransitionSelector is ForwardBackwardTransitionSelector) ((ForwardBackwardTransitionSelector)listTransitionSelector).Forward = forward;
        }

        /// <summary>
        /// Sizes the index, the title and the filter logo in proportion to the screen height. For
        /// example, at 1080 pixels the index sits 18 above the bottom and is about 56.8 high. The
        /// title font and its margins are 21.6, and the logo is limited to 270 by 108.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            var userControl = View as UserControl;
            if (userControl?.Content is FrameworkElement frameworkElement)
            {
                _filterLogo = frameworkElement.FindName("FilterLogo") as Image;
                var height = WpfTools.ScreenHeight;

                var index = (frameworkElement.FindName("Index") as ListBox);
                if (index != null)
                {
                    index.SelectionChanged += new SelectionChangedEventHandler(Index_SelectionChanged);
                    Canvas.SetBottom(index, height / 60d);
                    index.Height = height / 19d;
                }

                var filterTitle = (frameworkElement.FindName("FilterTitle") as TextBlock);
                if (filterTitle != null)
                {
                    filterTitle.FontSize = height / 50d;
                    Canvas.SetBottom(filterTitle, height / 50d);
                    Canvas.SetRight(filterTitle, height / 50d);
                }

                if (_filterLogo != null)
                {
                    _filterLogo.MaxWidth = height / 4d;
                    _filterLogo.MaxHeight = height / 10d;
                    Canvas.SetBottom(_filterLogo, height / 50d);
                    Canvas.SetRight(_filterLogo, height / 50d);

                    // The logo needs both the element found here and the path set in Init. LoadFilterLogo
                    // runs from both places because either may come first.
                    this.LoadFilterLogo();
                }
            }
        }

        /// <summary>
        /// Scrolls the index list so its selected entry stays visible.
        /// </summary>
        private static void Index_SelectionChanged(object sender, object e)
        {
            if (sender is ListBox listBox)
            {
                listBox?.ScrollIntoView(listBox.SelectedItem);
            }
        }

        public override void RefreshGameImages()
        {

        }

        /// <summary>
        /// Saves the current game before the carousel is cleared and rebuilt by LoadGames.
        /// </summary>
        protected override void RefreshGameImages(string imageType)
        {
            SaveLastGame();

            // The carousel is only cleared and reloaded when the control can be found. Without it,
            // nothing changes.
            Threading.Invoke(() =>
            {
                var flowControl = FlowControl;
                if (flowControl != null)
                {
                    flowControl.Clear();
                    LoadGames(SearchQuery, Filters);
                }
            });
        }
        
        /// <summary>
        /// A mouse move on the carousel is copied into SelectedGame, which starts a details load
        /// even if the game is the same one.
        /// </summary>
        private void FlowControl_IndexUpdatedFromMouse(object sender, EventArgs e)
        {
            SelectedGame = FlowControl?.SelectedGame;
        }

        /// <summary>
        /// A click acts like Enter, and the select sound plays only when OnEnter handled it.
        /// </summary>
        private void FlowControl_MouseClick(object sender, EventArgs e)
        {
            if (OnEnter())
                App.MainViewModel?.Sound?.PlaySelect();
        }

        /// <summary>
        /// Adapts the music service's stop event to OnMusicStopped. It is subscribed in LoadDetails
        /// when manually started music is left running.
        /// </summary>
        private void OnMusicStoppedHandler(object sender, EventArgs e)
        {
            OnMusicStopped();
        }

        /// <summary>
        /// Set by the first LoadFilterLogo call that has both the element and a path. Every later
        /// call then returns without enqueuing.
        /// </summary>
        private bool imageLoading = false;

        private void LoadFilterLogo()
        {
            if (!imageLoading)
            {
                if (_filterLogo != null && !string.IsNullOrEmpty(FilterLogoPath))
                {
                    imageLoading = true;
                    // A local copy is captured so the callback still has the element after Dispose
                    // sets _filterLogo to null.
                    var filterLogo = _filterLogo;

                    ImageLoader.Enqueue(FilterLogoPath, item =>
                    {
                        Threading.Invoke(() =>
                        {
                            filterLogo.Source = item;
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Acts only on the first call with disposing = true. _disposed is set first so the
        /// FlowControl getter stops handing out the control. The cached control is disposed through
        /// Threading.Invoke, and the field is then cleared before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _disposed = true;

                    _filterLogo = null;

                    Threading.Invoke(() =>
                    {
                        _flowControl?.Dispose();
                    });

                    _flowControl = null;

                    base.Dispose(true);

                    GarbageCollection.Process();
                }
            }
        }
    }
}
