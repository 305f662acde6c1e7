/*
 * Drives a cover-flow game browser: it builds a game list for a platform, playlist or other
 * filter, fills a FlowControl found in the attached view, and keeps SelectedGame in step with that
 * control's moves and mouse clicks. A horizontal letter index, shown while IndexActive, jumps the
 * flow when its SelectedIndex changes, through the SelectedIndexChanged event that the constructor
 * subscribes to. One of the Init overloads must run so that LoadGames has its filter type, name or
 * platform. AttachView sizes the title, index and logo elements from the screen height and loads
 * the logo. Each selection change restarts a details load, and LoadDetails compares
 * detailsInstance between its steps so that an older load stops partway; navigation keys are
 * throttled to one press per 80 ms outside attract mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using Unbroken.ValtaLor.Windows.ViewModels;
using Platform = Unbroken.ValtaLor.Windows.Data.Platform;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Game list view model that draws games in a cover flow instead of using per-game view models,
    /// so GetNewGameViewModel is not supported here.
    /// </summary>
    public class CoverFlowGamesViewModel : GamesViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Set first in Dispose; once it is set, the FlowControl property returns null, so later
        /// navigation and loads find no control and do nothing.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Number of games found by LoadGames, not counting the placeholder entry shown when
        /// nothing matches; Count returns it.
        /// </summary>
        private int _count;

        /// <summary>
        /// Games Index Element
        /// </summary>
        private Visibility _indexVisibility = Visibility.Hidden;
        /// <summary>
        /// Backs IndexActive; the visibility field above is updated from it on every change.
        /// </summary>
        private bool _indexActive;
        /// <summary>
        /// These four timestamps record the last accepted press of each key; outside attract mode,
        /// a press within 80 ms of its own key's timestamp is ignored. Left and right also use the
        /// gap as the flip animation length.
        /// </summary>
        private DateTime _lastLeftNavigation;
        private DateTime _lastRightNavigation;
        private DateTime _lastPageDown;
        private DateTime _lastPageUp;

        private Game _selectedGame;
        private string _title;
        /// <summary>
        /// Current entry of Index; it is read through SelectedIndex, which fills it lazily with the
        /// first entry.
        /// </summary>
        private PropertyChangedBase _selectedIndex;

        private string _logoPath;
        private Image _logo;
        /// <summary>
        /// Set once a logo load is queued; LoadLogo returns early while it is set.
        /// </summary>
        private bool _logoLoading;

        /// <summary>
        /// Cached result of the FindName lookup in the FlowControl property.
        /// </summary>
        private FlowControl _flowControl;
        private BindableCollection<PropertyChangedBase> _index;

        #endregion

        #region Constructor

        public CoverFlowGamesViewModel(FilterType filterType, Platform platform)
            : base(filterType, platform)
        {
            // CreateIndex builds the index entries as horizontal menu items and also sets the
            // starting index visibility through its out parameter.
            Index = MainViewModel.CreateIndex((helper, action) => new HorizontalMenuItemViewModel(helper, action), out _indexVisibility, true);

            // This class's own handler turns an index selection into a jump in the flow; it
            // ignores events raised with InitialSelection true.
            SelectedIndexChanged += CoverFlowGamesViewModel_SelectedIndexChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// List item count.
        /// </summary>
        public override int Count => _count;

        public string GameTitle => SelectedGame?.Title;

        public CoverFactoryBase CoverFactory
        {
            get
            {
                // Falls back to 3D models when DataManager or the theme settings are unavailable.
                // A new factory is built on each read.
                var use3dModels = Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings()?.Use3dModelCoverFlow ?? true;

                if (!use3dModels)
                {
                    return new BoxArtCoverFactory();
                }

                return new FlowModelFactory(false);
            }
        }

        public Color BackgroundFadeColor
        {
            get
            {
                // BackgroundFade is a percentage scaled to an alpha byte. For example, 50 gives 50
                // / 100 * 255 = 127.5, cast down to 127, which is black at about half opacity.
                byte bgColor = (byte)(Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).BackgroundFade / 100.0 * 255.0);
                return Color.FromArgb(bgColor, 00, 00, 00);
            }
        }


        private FlowControl FlowControl
        {
            get
            {
                // After disposal no lookup is made, so callers get null and skip their work.
                if (_isDisposed)
                {
                    return null;
                }

                if (_flowControl == null)
                {
                    // Looks up the control by name in the attached view's content. A null result
                    // is not cached, so the lookup runs again on the next read, for example when
                    // the view was not yet attached.
                    var elem = (View as UserControl)?.Content as FrameworkElement;
                    _flowControl = elem?.FindName("FlowControl") as FlowControl;
                    return _flowControl;
                }

                return _flowControl;
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                {
                    return;
                }

                _title = value;

                // TitleVisibility and LogoVisibility both depend on the title text, so both are
                // raised with it.
                NotifyOfPropertyChange(() => Title);
                NotifyOfPropertyChange(() => TitleVisibility);
                NotifyOfPropertyChange(() => LogoVisibility);
            }
        }

        /// <summary>
        /// Games Index Visibility.
        /// </summary>
        public Visibility IndexVisibility
        {
            get { return _indexVisibility; }
            set
            {
                if (_indexVisibility == value)
                {
                    return;
                }

                _indexVisibility = value;
                NotifyOfPropertyChange(() => IndexVisibility);
            }
        }

        /// <summary>
        /// Games index active.
        /// </summary>
        public override bool IndexActive
        {
            get { return _indexActive; }
            set
            {
                if (_indexActive == value)
                {
                    return;
                }

                // We're activating, make sure the right letter is highlighted
                if (value)
                {
                    PropertyChangedBase index = null;

                    switch (SelectedGame)
                    {
                        // A favorite game maps to the star entry only when favorites are sorted
                        // first, which matches the order LoadGames uses.
                        case { } game when Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst && game.Favorite:
                            index = Index.FirstOrDefault(i => (i is HorizontalMenuItemViewModel vm) && vm.Text == "★");
                            break;

                        case { } game:
                            // Otherwise the upper-cased first character of the sort title picks
                            // the entry, so "zelda" picks "Z". A character with no entry of its
                            // own falls back to "#".
                            index = Index.FirstOrDefault(i => (i is HorizontalMenuItemViewModel vm) && vm.Text == game.SortTitleOrTitle.Substring(0, 1).ToUpper())
                                    ?? Index.FirstOrDefault(i => (i is HorizontalMenuItemViewModel vm) && vm.Text == "#");
                            break;
                    }

                    if (index != null)
                    {
                        // The field is set directly, not through the setter, and the event is
                        // raised with InitialSelection true. This moves the highlight without the
                        // handler jumping the flow away from the current game.
                        _selectedIndex = index;
                        NotifyOfPropertyChange(() => SelectedIndex);
                        SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(true));
                    }
                }

                // Closing sets Collapsed, not the Hidden value the field starts with.
                IndexVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                _indexActive = value;
            }
        }

        public BindableCollection<PropertyChangedBase> Index
        {
            get { return _index; }
            // The setter raises no change notification, so a new collection is seen only by
            // readers that query the property again.
            set { _index = value; }
        }

        public Visibility TitleVisibility
        {
            // The title text shows only when there is no logo path and the title is not empty.
            // LogoVisibility below is the exact opposite, so one of the two is always visible.
            get { return string.IsNullOrEmpty(_logoPath) && !string.IsNullOrEmpty(_title) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility LogoVisibility
        {
            get { return string.IsNullOrEmpty(_logoPath) && !string.IsNullOrEmpty(_title) ? Visibility.Collapsed : Visibility.Visible; }
        }

        public string LogoPath
        {
            get { return _logoPath; }
            set
            {
                if (value == _logoPath)
                {
                    return;
                }

                // A null path only updates the two visibilities; any image already on the logo
                // element is left as it is.
                if (value == null)
                {
                    _logoPath = null;
                    NotifyOfPropertyChange(() => TitleVisibility);
                    NotifyOfPropertyChange(() => LogoVisibility);
                    return;
                }

                _logoPath = value;
                NotifyOfPropertyChange(() => TitleVisibility);
                NotifyOfPropertyChange(() => LogoVisibility);
                // Loads only once the logo element exists; otherwise AttachView loads the logo
                // after it finds the element.
                LoadLogo();
            }
        }

        public PropertyChangedBase SelectedIndex
        {
            get
            {
                if (Index == null)
                {
                    return null;
                }

                // An existing selection, or an empty index, is returned as it is.
                if (_selectedIndex != null || Index.Count <= 0)
                {
                    return _selectedIndex;
                }

                // The first read picks the first entry and reports it with InitialSelection true,
                // so the flow does not move. No property change is raised here.
                _selectedIndex = Index[0];
                SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(true));
                return _selectedIndex;
            }

            set
            {
                if (_selectedIndex == value)
                {
                    return;
                }

                _selectedIndex = value;
                NotifyOfPropertyChange(() => SelectedIndex);
                // A set from navigation is reported with InitialSelection false, which makes the
                // handler jump the flow to that letter.
                SelectedIndexChanged?.Invoke(this, new SelectedItemChangedEventArgs(false));
            }
        }

        public override Game SelectedGame
        {
            get { return _selectedGame; }
            set
            {
                _selectedGame = value;
                // Every set marks navigation in progress, with no equality check, and restarts
                // the details load, which clears the flag when it runs.
                NavigationInProgress = true;
                // The value 850 matches what the navigation handlers pass, while LoadGames passes
                // 0.
                LoadSelectedGameDetails(850);
                NotifyOfPropertyChange(() => GameTitle);
                NotifyOfPropertyChange(() => SelectedGame);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with InitialSelection true for automatic picks and false for user changes; the
        /// constructor subscribes this class's own handler to it.
        /// </summary>
        public event EventHandler<SelectedItemChangedEventArgs> SelectedIndexChanged;

        #endregion



        #region Methods

        #region Public

        private void CoverFlowGamesViewModel_SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Automatic picks leave the flow where it is.
            if (e.InitialSelection)
            {
                return;
            }

            var index = SelectedIndex;

            if (!(index is HorizontalMenuItemViewModel item))
            {
                return;
            }

            var gameIndex = 0;

            // Runs through Threading.Invoke because it reads and moves the FlowControl.
            Threading.Invoke(() =>
            {
                // The search and filter entries act only on Enter, in OnEnter.
                if (item.Text == "🔎" || item.Text == "☷")
                {
                    return;
                }

                // The star entry leaves gameIndex at 0, the first game, which is where favorites
                // sit when they are listed first.
                if (item.Text != "★")
                {
                    // Jump to the first game whose title sorts at or after the selected letter.
                    var items = FlowControl?.Items;

                    if (items != null)
                    {
                        var found = false;

                        // Favorites are skipped when they are listed first, so a letter lands in
                        // the alphabetical part of the list. For "M" with keys holding "Halo" then
                        // "Metroid", "Halo" compares below "M" and "Metroid" compares at or above
                        // it, so Metroid's key is used. Keys are taken in the collection's
                        // enumeration order.
                        foreach (var key in items.Keys.Where(k =>
                                     !(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst && items[k].Game.Favorite) &&
                                     string.Compare(items[k].Game.SortTitleOrTitle, item.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                        {
                            gameIndex = key;
                            found = true;
                            break;
                        }

                        // The second pass includes favorites. If no title compares at or above the
                        // letter here either, gameIndex stays 0.
                        if (!found)
                        {
                            foreach (var key in items.Keys.Where(k =>
                                         string.Compare(items[k].Game.SortTitleOrTitle, item.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                            {
                                gameIndex = key;
                                break;
                            }
                        }
                    }
                }

                var selectedItem = FlowControl?.SelectIndex(gameIndex);

                // SelectIndex may return null or the game already shown; neither case changes
                // SelectedGame.
                if (selectedItem == null || selectedItem.Game == SelectedGame)
                {
                    return;
                }

                SelectedGame = selectedItem.Game;
                // Marks the list as ready, as LoadDetails does, so ShowGameDetails does not defer.
                loaded = true;
            });
        }

        /// <summary>
        /// Builds the sorted game list for the current filter, then fills the flow through
        /// Threading.Invoke and picks the starting game. It reads filterType, name and platform, so
        /// Init must set them first.
        /// </summary>
        private void LoadGames(string searchQuery, Playlist filters)
        {
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            if (filterType == FilterType.Platform)
            {
                List<Game> games;
                // A Playlist platform lists its own games; any other platform is matched by name
                // over all games.
                var playlist = platform as Playlist;

                if (playlist == null)
                {
                    // Each hide or show setting is one clause: a game passes when the setting does
                    // not apply or the game lacks that flaw. For example, a broken game passes
                    // only with ShowBrokenGames on.
                    games = Root.DataManager.Games.Values.Cast<Game>()
                        .Where(game => MatchesSearch(searchQuery, game) &&
                                       string.Equals(game.Platform, platform?.Name, StringComparison.OrdinalIgnoreCase) &&
                                       (!game.Hide || settings.ShowHiddenGames) &&
                                       (!game.Broken || settings.ShowBrokenGames) &&
                                       (!settings.HideGamesMissingVideos || !game.MissingVideo) &&
                                       (!settings.HideGamesMissingClearLogoImage || !game.MissingClearLogoImage) &&
                                       (!settings.HideGamesMissingScreenshotImage || !game.MissingScreenshotImage) &&
                                       (!settings.HideGamesMissingBackgroundImage || !game.MissingBackgroundImage) &&
                                       (!settings.HideGamesMissingBoxFrontImage || !game.MissingBoxFrontImage))
                        .ToList();

                    if (filters != null)
                    {
                        games = filters.AutoFilter(games).ToList();
                    }

                    // Favorites come first, then games are ordered by sort title;
                    // OrderByDescending on a bool puts true before false.
                    games = settings.ShowFavoritedGamesFirst
                        ? games.OrderByDescending(g => g.Favorite).ThenBy(g => g.SortTitleOrTitle).ToList()
                        : games.OrderBy(g => g.SortTitleOrTitle).ToList();
                }
                else
                {
                    // The playlist applies the visibility settings itself, so only the search is
                    // filtered here.
                    games = playlist.GetGames(
                            true,
                            settings.ShowHiddenGames,
                            settings.ShowBrokenGames,
                            settings.HideGamesMissingVideos,
                            settings.HideGamesMissingBoxFrontImage,
                            settings.HideGamesMissingScreenshotImage,
                            settings.HideGamesMissingClearLogoImage,
                            settings.HideGamesMissingBackgroundImage)
                        .Where(game => MatchesSearch(searchQuery, game))
                        .ToList();

                    if (filters != null)
                    {
                        games = filters.AutoFilter(games).ToList();
                    }

                    // Only favorites are moved. The LINQ sort is stable, so the playlist's own
                    // order is kept within each group.
                    if (settings.ShowFavoritedGamesFirst)
                    {
                        games = games.OrderByDescending(g => g.Favorite).ToList();
                    }
                }

                Threading.Invoke(() =>
                {
                    var flowControl = PrepareFlowControl();

                    if (flowControl == null)
                    {
                        return;
                    }

                    // An empty list shows a single placeholder entry instead of games.
                    if (games.Count == 0)
                    {
                        ShowNoGamesFound(flowControl);
                        return;
                    }

                    var firstGame = AddGames(flowControl, games);

                    // Reselects the game recorded in LastGameId when it is still in the list;
                    // otherwise the first game is selected. The flow index is the game's position
                    // in the list, because AddGames adds games in list order.
                    var lastGame = string.IsNullOrEmpty(platform.LastGameId)
                        ? null
                        : games.FirstOrDefault(g => platform.LastGameId == g?.Id);

                    if (lastGame == null)
                    {
                        SelectedGame = firstGame;
                        flowControl.SelectIndex(0);
                        return;
                    }

                    SelectedGame = lastGame;
                    flowControl.SelectIndex(games.IndexOf(lastGame));
                });

                _count = games.Count;
            }
            else
            {
                // Non-platform filters use the base class query by filter type and name; the
                // sorting happens inside the Invoke below.
                var games = GetGames(filterType, name, searchQuery, filters).ToList();

                Threading.Invoke(() =>
                {
                    var flowControl = PrepareFlowControl();

                    if (flowControl == null)
                    {
                        return;
                    }

                    var sortedGames = settings.ShowFavoritedGamesFirst
                        ? games.OrderByDescending(g => g.Favorite).ThenBy(g => g.SortTitleOrTitle).ToList()
                        : games.OrderBy(g => g.SortTitleOrTitle).ToList();

                    if (sortedGames.Count == 0)
                    {
                        ShowNoGamesFound(flowControl);
                        return;
                    }

                    // This path always starts at the first game; in this class, LastGameId is used
                    // only for platforms.
                    SelectedGame = AddGames(flowControl, sortedGames);
                    flowControl.SelectIndex(0);
                });

                _count = games.Count;
            }

            // Starts the details load with 0 rather than the navigation value of 850.
            LoadSelectedGameDetails(0);
        }

        /// <summary>
        /// Sets up a list for a non-platform filter, or for a platform given only by name. The
        /// fields that LoadGames reads are assigned before it runs.
        /// </summary>
        public override void Init(FilterType newFilterType, string newName, string searchQuery, Playlist filters)
        {
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            PlatformTitle = newFilterType == FilterType.Platform ? newName : null;
            SearchQuery = searchQuery;
            Filters = filters;
            // Both titles are the upper-cased name, or null when list titles are off; a null title
            // hides the title text through TitleVisibility.
            FilterTitle = settings.ShowGamesListTitle ? newName.ToUpper(CultureInfo.CurrentCulture) : null;
            Title = settings.ShowGamesListTitle ? newName.ToUpper(CultureInfo.CurrentCulture) : null;
            filterType = newFilterType;
            name = newName;

            LoadGames(searchQuery, filters);

            NotifyOfPropertyChange(() => FilterTitle);
            // Set after the load so the list counts as ready. NavigationInProgress is then
            // cleared, after the SelectedGame sets made during the load turned it on.
            loaded = true;
            NavigationInProgress = false;
        }

        /// <summary>
        /// Sets up a list for a platform or playlist object. Unlike the other Init, it can pick a
        /// random clear logo, and a logo path hides the text title through LogoPath.
        /// </summary>
        public override void Init(Platform newPlatform, string searchQuery, Playlist filters)
        {
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            PlatformTitle = newPlatform.Name;
            SearchQuery = searchQuery;
            Filters = filters;
            LogoPath = settings.GamesListPlatformClearLogos ? newPlatform.GetBigBoxPlatformRandomClearLogoImagePath() : null;
            // FilterTitle uses the nested name, while Title uses the plain name.
            FilterTitle = settings.ShowGamesListTitle ? newPlatform.NestedName.ToUpper(CultureInfo.CurrentCulture) : null;
            Title = settings.ShowGamesListTitle ? newPlatform.Name.ToUpper(CultureInfo.CurrentCulture) : null;
            filterType = FilterType.Platform;
            platform = newPlatform;

            LoadGames(searchQuery, filters);

            NotifyOfPropertyChange(() => FilterTitle);
            loaded = true;
            NavigationInProgress = false;
        }

        protected override GameViewModelBase GetNewGameViewModel(Game game)
        {
            // Games are drawn by the FlowControl, so per-game view models are never created here.
            throw new InvalidOperationException("Unsupported for the CoverFlowGamesView.");
        }

        /// <summary>
        /// Returns true when details are shown or deferred, and false when they are already
        /// deferred or no game is selected.
        /// </summary>
        public override bool ShowGameDetails()
        {
            if (gameDetailsDelayed)
            {
                return false;
            }

            // Before the list is loaded, the request is remembered instead; LoadDetails clears the
            // flag and calls this method again once it sets loaded.
            if (!loaded)
            {
                gameDetailsDelayed = true;
                return true;
            }

            if (SelectedGame == null)
                return false;

            // Music and video are stopped before the details screen opens.
            Music.StopAndResumeBackground();
            OnMusicStopped();
            PauseVideo();

            App.MainViewModel.ShowGame(SelectedGame, filterType, platform);
            return true;
        }

        public override bool OnEnter()
        {
            // With the index open, Enter closes it, and the search and filter entries also open
            // their popups. Letter entries need nothing more, because the flow already jumped when
            // the entry was selected.
            if (IndexActive)
            {
                var index = SelectedIndex;

                if (index is HorizontalMenuItemViewModel item)
                {
                    switch (item.Text)
                    {
                        case "🔎":
                            IndexActive = false;
                            App.MainViewModel.ShowSearchPopup();
                            return true;
                        case "☷":
                            IndexActive = false;
                            App.MainViewModel.ShowFilterPopup(Filters);
                            return true;
                    }
                }

                IndexActive = false;
                return true;
            }

            if (SelectedGame == null)
            {
                return false;
            }

            // Changes detailsInstance, which LoadDetails compares with its argument before each
            // step, so a pending load started under another value stops.
            GamesViewModelBase.detailsInstance = Guid.Empty;

            Music.StopAndResumeBackground();
            OnMusicStopped();
            PauseVideo();

            // With SkipGameDetailsScreen set, the game starts at once; otherwise its details
            // screen opens.
            var skipGameDetailsScreen = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().SkipGameDetailsScreen;

            if (skipGameDetailsScreen)
            {
                Play();
            }
            else
            {
                App.MainViewModel.ShowGame(SelectedGame, filterType, platform);
            }

            return true;
        }

        public override bool OnEscape(bool held)
        {
            // Escape first closes an open index and stays on the list.
            if (IndexActive)
            {
                IndexActive = false;
                return true;
            }
            
            if (SelectedGame == null)
            {
                return false;
            }

            var prevIsSystemMenu = App.MainViewModel.GetNavigationManager().PreviousModelIsSystemMenu;
            var requireHoldToBackToSystem = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings()?.RequireHoldToBackToSystem ?? false;
            // When the list was opened from the system menu and holding is required, a tap is left
            // unhandled. Only a held press leaves, and it returns to the system menu instead of
            // going back.
            if (prevIsSystemMenu && !held && requireHoldToBackToSystem)
            {
                return false;
            }

            GamesViewModelBase.detailsInstance = Guid.Empty;

            // Pending video, image and thumbnail loads are dropped before the list is left.
            Unbroken.ValtaLor.Windows.Controls.CoverFlow.FlowVideo.ClearLoadingQueue();
            FlowImageManager.EmptyWorkerQueues();
            ThumbnailManager.EmptyWorkerQueues();

            SaveLastGame();
            GamesViewModelBase.detailsInstance = Guid.Empty;
            SetSelectorDirections(true);
            Music.StopAndResumeBackground();
            OnMusicStopped();

            if (prevIsSystemMenu && requireHoldToBackToSystem)
            {
                App.MainViewModel.ShowSystem(false);
            }
            else
            {
                App.MainViewModel.Back();
            }

            return true;
        }

        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            // Down opens the index only when it is the only key pressed and the index is closed;
            // OnUp below closes it under the same rule.
            if (!onlyDownPressed || IndexActive)
            {
                return false;
            }

            IndexActive = true;
            return true;
        }

        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            if (!onlyUpPressed || !IndexActive)
            {
                return false;
            }

            IndexActive = false;
            return true;
        }

        public override void OnMoveNext(bool held)
        {
            // Makes the same move as the right key but without the single-key condition; the sound
            // plays only when the selection actually moved.
            var proceed = OnRight(held, false);

            if (!proceed)
            {
                return;
            }

            // Play the move navigation sound if appropriate.
            var bigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ??
                                 Root.DataManager.GetGlobalBigBoxSettings();

            // Outside attract mode, a tap always plays the move sound and a held key plays it only
            // with PlayMoveWhileInputHeld. In attract mode it plays only with
            // PlayMoveInAttractMode.
            if (!Root.StateManager.IsBigBoxInAttractMode)
            {
                if (!held)
                {
                    App.MainViewModel.Sound.PlayMove(false);
                }
                else if (bigBoxSettings?.PlayMoveWhileInputHeld == true)
                {
                    App.MainViewModel.Sound.PlayMove(false);
                }
            }
            else if (bigBoxSettings?.PlayMoveInAttractMode == true)
            {
                App.MainViewModel.Sound.PlayMove(false);
            }

        }

        public override void OnMovePrevious(bool held)
        {
            var proceed = OnLeft(held, false);

            if (!proceed)
            {
                return;
            }



            // Play the move navigation sound if appropriate.
            var bigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ??
                                 Root.DataManager.GetGlobalBigBoxSettings();

            // Uses the same sound rules as OnMoveNext, checked in a different order.
            if (Root.StateManager.IsBigBoxInAttractMode)
            {
                if (bigBoxSettings?.PlayMoveInAttractMode == true)
                {
                    App.MainViewModel.Sound.PlayMove(false);
                }
            }
            else if (held)
            {
                if (bigBoxSettings?.PlayMoveWhileInputHeld == true)
                {
                    App.MainViewModel.Sound.PlayMove(false);
                }
            }
            else
            {
                App.MainViewModel.Sound.PlayMove(false);
            }

        }

        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            var isBigBoxInAttractMode = Unbroken.ValtaLor.Plugins.PluginHelper.StateManager.IsBigBoxInAttractMode;

            // In attract mode the 80 ms limit does not apply. A rejected press does not update the
            // timestamp, so the limit counts from the last accepted press.
            if (!isBigBoxInAttractMode)
            {
                if ((DateTime.Now.Subtract(_lastLeftNavigation).TotalMilliseconds < 80))
                {
                    return false;
                }
            }

            var proceed = false;

            // The selector direction is false for left and page up, and true for right and page
            // down.
            SetSelectorDirections(false);

            if (IndexActive)
            {
                // Index is active, all we need to do is change index.
                int selectedIndexPos;
                // IndexOf returns -1 when the current entry is not in the list, so that case also
                // wraps to the last entry. When held at the first entry nothing wraps.
                if ((selectedIndexPos = Index.IndexOf(SelectedIndex)) > 0)
                {
                    SelectedIndex = Index[selectedIndexPos - 1];
                    return true;
                }

                // Wrap around to the last index entry.
                if (!held)
                {
                    SelectedIndex = Index[Index.Count - 1];
                    return true;
                }

                return false;
            }

            Threading.Invoke(() =>
            {
                // Get a reference to the FlowControl.
                var flowControl = FlowControl;

                // Make sure we use the quickest transition possible, so that quick flipping through games is possible.
                if (flowControl != null)
                {
                    // The flip lasts as long as the gap since the previous left press. For
                    // example, presses 120 ms apart give a 120 ms animation, so faster input flips
                    // faster.
                    flowControl.AnimationDuration =
                        TimeSpan.FromMilliseconds(
                            DateTime.Now.Subtract(_lastLeftNavigation).TotalMilliseconds);
                }

                var newSelectedGame = flowControl?.MoveLeft(held);

                if (newSelectedGame == null || newSelectedGame == SelectedGame)
                {
                    return;
                }

                // NavigationDirection records the move as one step to the left; OnRight records
                // one step to the right.
                NavigationDirection = new Point(-1, 0);
                SelectedGame = newSelectedGame;
                proceed = true;

            });

            // Called even when the flow did not move.
            LoadSelectedGameDetails(850);
            _lastLeftNavigation = DateTime.Now;

            return proceed;

        }

        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (!Unbroken.ValtaLor.Plugins.PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                if (System.DateTime.Now.Subtract(_lastRightNavigation).TotalMilliseconds < 80)
                {
                    return false;
                }
            }

            var proceed = false;
            SetSelectorDirections(true);

            if (IndexActive)
            {
                // Index is active, all we need to do is change index.
                int selectedIndexPos;
                // A missing entry (-1) moves to Index[0]. When held at the last entry nothing
                // wraps.
                if ((selectedIndexPos = Index.IndexOf(SelectedIndex)) < Index.Count - 1)
                {
                    SelectedIndex = Index[selectedIndexPos + 1];
                    return true;
                }

                // Wrap around to the first index entry.
                if (!held)
                {
                    SelectedIndex = Index[0];
                    return true;
                }

                return false;
            }

            Threading.Invoke(() =>
            {
                // Get a reference to the FlowControl.
                var flowControl = FlowControl;

                // Make sure we use the quickest transition possible, so that quick flipping through games is possible.
                if (flowControl != null)
                {
                    // As in OnLeft, the gap since the last right press sets the animation length.
                    flowControl.AnimationDuration =
                        TimeSpan.FromMilliseconds(
                            DateTime.Now.Subtract(_lastRightNavigation).TotalMilliseconds);
                }

                var newSelectedGame = flowControl?.MoveRight(held);

                if (newSelectedGame == null || newSelectedGame == SelectedGame)
                {
                    return;
                }

                NavigationDirection = new Point(1, 0);
                SelectedGame = newSelectedGame;
                proceed = true;
            });

            LoadSelectedGameDetails(850);

            _lastRightNavigation = DateTime.Now;

            return proceed;
        }

        public override bool OnPageDown()
        {
            if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                if (DateTime.Now.Subtract(_lastPageDown).TotalMilliseconds < 80)
                {
                    return false;
                }
            }

            var proceed = false;

            // The page keys record their timestamp before moving. They change neither the
            // animation length nor NavigationDirection.
            _lastPageDown = DateTime.Now;
            SetSelectorDirections(true);

            Threading.Invoke(() =>
            {
                // A details load restarts through the SelectedGame setter only when the page move
                // lands on another game.
                var newSelectedGame = FlowControl?.PageDown();

                if (newSelectedGame == null || newSelectedGame == SelectedGame)
                {
                    return;
                }

                SelectedGame = newSelectedGame;
                proceed = true;
            });

            return proceed;
        }

        public override bool OnPageUp()
        {
            if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                if (DateTime.Now.Subtract(_lastPageUp).TotalMilliseconds < 80)
                {
                    return false;
                }
            }

            var proceed = false;
            _lastPageUp = DateTime.Now;
            SetSelectorDirections(false);

            Threading.Invoke(() =>
            {
                // Works like OnPageDown, in the other direction.
                var newSelectedGame = FlowControl?.PageUp();

                if (newSelectedGame == null || newSelectedGame == SelectedGame)
                {
                    return;
                }

                SelectedGame = newSelectedGame;
                proceed = true;
            });

            return proceed;
        }

        public override void ViewImagesFullscreen()
        {
            if (SelectedGame == null)
            {
                return;
            }

            PauseVideo();
            // The video is paused before the image viewer opens.
            App.MainViewModel.ShowImages(SelectedGame, this);
        }

        public override void Play()
        {
            if (SelectedGame == null)
            {
                return;
            }


            // PauseVideo and RefreshGame are handed to PlayGame as callbacks; RefreshGame resumes
            // the videos in this view.
            App.MainViewModel.PlayGame(
                SelectedGame,
                null,
                PauseVideo,
                RefreshGame
            );
        }

        /// <summary>
        /// The cover flow has no box to flip, so this does nothing.
        /// </summary>
        public override void FlipBox()
        {
        }

        public override void PlayMusic()
        {


            if (SelectedGame == null)
            {
                return;
            }
            // ForcePlay starts the selected game's music, with OnMusicPlaying and OnMusicStopped
            // as callbacks.
            var action = new PlayMusicMenuAction(SelectedGame, OnMusicPlaying, OnMusicStopped);
            action.ForcePlay();
        }

        public override void RefreshGame()
        {

            // Resumes the videos in all three kinds of video control found in the view; cover flow
            // videos are restarted only where PlayVideo is set.
            Threading.Invoke(() =>
            {
                var view = View as UserControl;

                if (view == null)
                {
                    return;
                }

                var videoControls = ChildViewModelBase.FindVisualChildren<VideoControl>(view);

                foreach (VideoControl videoControl in videoControls)
                {
                    videoControl.ResumeVideo();
                }

                var bigBoxVideoControls = ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl>(view);

                foreach (Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl videoControl in bigBoxVideoControls)
                {
                    videoControl.ResumeVideo();
                }

                var flowVideoControls = ChildViewModelBase.FindVisualChildren<FlowVideo>(view);

                foreach (var flowVideoControl in flowVideoControls)
                {
                    if (flowVideoControl.PlayVideo)
                    {
                        flowVideoControl.UpdatePlay(true, true);
                    }
                }

            });
        }

        /// <summary>
        /// Loads the selected game's details in steps. It checks detailsInstance before each step,
        /// so once detailsInstance changes, an older load stops partway. The steps run only while
        /// this is the active non-popup view model.
        /// </summary>
        protected override void LoadDetails(Guid instance)
        {
            if (GamesViewModelBase.detailsInstance != instance)
            {
                return;
            }

            if (App.MainViewModel.NonPopupActiveViewModel == this)
            {
                App.MarqueeViewModel?.SelectGame(SelectedGame);
                if (GamesViewModelBase.detailsInstance != instance) return;
                ActiveGame = SelectedGame;
                if (GamesViewModelBase.detailsInstance != instance) return;
                OnPluginSelectionChanged(filterType, name, platform, SelectedGame);

                // Skip the rest if it's not this game's turn, or if we are not on the games details page.
                if (App.MainViewModel.NonPopupActiveViewModel != this)
                {
                    return;
                }

                if (GamesViewModelBase.detailsInstance != instance) return;
                
                ClearLogo = SelectedGame?.GetRandomImageFilePath("Clear Logo");
                if (GamesViewModelBase.detailsInstance != instance) return;


                // Background images load only when the theme does not use background videos. The
                // old background view models are disposed with a delay once the new image arrives.
                if (!Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).GamesUseBackgroundVideos)
                {
                    backgroundPath = SelectedGame?.GetActualRandomBackgroundImagePath(out _);
                    ImageLoader.Enqueue(backgroundPath, x =>
                    {
                        ChildViewModelBase.DelayDispose(BackgroundViewModel as BackgroundViewModel);
                        ChildViewModelBase.DelayDispose(BackgroundViewModel as ImageVideoViewModel);
                        this.BackgroundViewModel = new BackgroundViewModel(x);
                    });
                }

                // Marks the list as ready, then runs a ShowGameDetails request that arrived before
                // it was ready.
                loaded = true;

                if (gameDetailsDelayed)
                {
                    gameDetailsDelayed = false;
                    if (GamesViewModelBase.detailsInstance != instance) return;
                    Threading.InvokeFunc(() => ShowGameDetails());
                }
            }
        }

        /// <summary>
        /// Hooks the view's named elements and sizes them from the screen height. For example, at a
        /// height of 1080 the index sits 18 above the bottom, the title font is about 33.2 and the
        /// logo is at most 360 wide.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if (!((View as UserControl)?.Content is FrameworkElement elem))
            {
                return;
            }

            _logo = elem.FindName("Logo") as Image;

            var screenHeight = WpfTools.ScreenHeight;

            if (elem.FindName("Index") is ListBox index)
            {
                // Keeps the selected letter scrolled into view.
                index.SelectionChanged += Index_SelectionChanged;

                Canvas.SetBottom(index, screenHeight / 60);
                index.Height = screenHeight / 19;
            }

            if (elem.FindName("GameTitle") is TextBlock t)
            {
                t.FontSize = screenHeight / 32.5;
                t.Padding = new Thickness(screenHeight / 94.75, 0, screenHeight / 63.167, screenHeight / 189.5);
                t.Margin = new Thickness(0, screenHeight / 90.96, 0, screenHeight / 90.96);
            }

            if (elem.FindName("Title") is TextBlock tb)
            {
                tb.FontSize = screenHeight / 32.5;
                tb.Padding = new Thickness(screenHeight / 94.75, 0, screenHeight / 63.167, screenHeight / 189.5);
                tb.Margin = new Thickness(0, screenHeight / 90.96, 0, screenHeight / 90.96);
            }


            if (_logo == null)
            {
                return;
            }

            _logo.Margin = new Thickness(screenHeight / 94.75, (screenHeight / 90.96), screenHeight / 63.167, (screenHeight / 189.5) + (screenHeight / 90.96));
            _logo.MaxWidth = screenHeight / 3;
            _logo.MaxHeight = screenHeight / 7;
            // Loads a logo whose path was set before the element was found.
            LoadLogo();
        }

        /// <summary>
        /// Scrolls the list box so that its newly selected entry is visible.
        /// </summary>
        private static void Index_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListBox index))
            {
                return;
            }

            index.ScrollIntoView(index.SelectedItem);
        }

        /// <summary>
        /// Nothing is refreshed when no image type is given.
        /// </summary>
        public override void RefreshGameImages()
        {
        }

        protected override void RefreshGameImages(string imageType)
        {
            // The current game is saved before the flow is cleared and refilled; LoadGames then
            // runs again with the stored search and filters.
            SaveLastGame();

            Threading.Invoke(() =>
            {
                if (FlowControl != null)
                {
                    FlowControl.Clear();
                    LoadGames(SearchQuery, Filters);
                }
            });
        }

        #endregion

        #region Helper

        private static bool MatchesSearch(string searchQuery, Game game)
        {
            // An empty query matches every game; otherwise the search uses the new syntax unless
            // UseOldSearchSyntax is set.
            return string.IsNullOrEmpty(searchQuery) ||
                   Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound(searchQuery, game, !Root.DataManager.Settings.UseOldSearchSyntax);
        }

        private FlowControl PrepareFlowControl()
        {
            var flowControl = FlowControl;

            if (flowControl == null)
            {
                return null;
            }

            // Removing each handler before adding it keeps exactly one subscription when LoadGames
            // runs again on the same control.
            flowControl.IndexUpdatedFromMouse -= FlowControl_IndexUpdatedFromMouse;
            flowControl.IndexUpdatedFromMouse += FlowControl_IndexUpdatedFromMouse;
            flowControl.MouseClick -= FlowControl_MouseClick;
            flowControl.MouseClick += FlowControl_MouseClick;

            // The image type is set only once per control.
            if (flowControl.ImageType == null)
            {
                flowControl.ImageType = GetImageType();
            }

            return flowControl;
        }

        /// <summary>
        /// Adds games at positions 0 to n-1, passing the total with each one, and returns the first
        /// game, or null for an empty list.
        /// </summary>
        private static Game AddGames(FlowControl flowControl, List<Game> games)
        {
            Game firstGame = null;
            var position = 0;
            var total = games.Count;

            foreach (var game in games)
            {
                if (firstGame == null)
                {
                    firstGame = game;
                }

                flowControl.Add(position, game, total);
                position++;
            }

            return firstGame;
        }

        private void ShowNoGamesFound(FlowControl flowControl)
        {
            // Placeholder game whose title carries the no-games message. It is added as the only
            // entry and selected, so the message shows as the game title.
            var noGames = new Game
            {
                Title = Unbroken.ValtaLor.Properties.Strings.LabelNoGamesWereFound,
                Platform = string.Empty
            };

            flowControl.Add(0, noGames, 1);
            SelectedGame = noGames;
            flowControl.SelectIndex(0);
        }

        private void FlowControl_IndexUpdatedFromMouse(object sender, EventArgs e)
        {
            // Keeps SelectedGame in step with selections made with the mouse in the flow.
            SelectedGame = FlowControl.SelectedGame;
        }

        private void FlowControl_MouseClick(object sender, EventArgs e)
        {
            // A click acts like Enter; the select sound plays only when Enter was handled.
            if (OnEnter())
            {
                App.MainViewModel?.Sound?.PlaySelect();
            }
        }

        #endregion

        #region Other


        /// <summary>
        /// Queues the logo image for loading and sets it through Threading.Invoke when it arrives.
        /// </summary>
        private void LoadLogo()
        {
            if (_logoLoading || _logo == null || string.IsNullOrEmpty(_logoPath))
            {
                return;
            }

            _logoLoading = true;
            // The element is captured in a local, so the callback still uses it after Dispose
            // clears the field.
            var logo = _logo;
            ImageLoader.Enqueue(_logoPath, src => Threading.Invoke(() => logo.Source = src));
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            { return; }

            if (disposing)
            {
                // The flag is set first, so the FlowControl property stops returning the control
                // during and after disposal.
                _isDisposed = true;
                _logo = null;

                Threading.Invoke(() =>
                {
                    // The control is disposed through Threading.Invoke, like every other use of it
                    // in this class.
                    _flowControl?.Dispose();
                });

                _flowControl = null;

                base.Dispose(disposing);

                GarbageCollection.Process();
            }
        }
        #endregion
    }
}
