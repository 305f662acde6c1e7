/*
 * Runs a games screen that shows a filtered, sorted game list and, for the selected game, a
 * details menu. The view switches between the two by swapping ListViewModel between
 * gamesListViewModel and menuItemsListViewModel. An Init overload fills the list from DataManager
 * games, then navigation calls LoadSelectedGameDetails, which debounces and runs LoadDetails to
 * build the image, video, background, music and menu items. The static detailsInstance Guid works
 * as a cancellation token: a new load, Escape, Enter or UnloadDetails replaces it, and LoadDetails
 * returns at its next checkpoint once the values differ. Video views and models are muted and
 * disposed on a delay, and Dispose releases everything and decrements NondisposedCount.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Data.CloudSync;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using Unbroken.ValtaLor.Windows.Transitions;
using Unbroken.ValtaLor.Windows.Views;
using Unbroken.ValtaLor.Windows.ViewModels;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Never call this constructor directly, call one of the init methods.
    /// </summary>
    public abstract class GamesViewModelBase : ChildViewModelBase
    {
        /// <summary>
        /// Static, so every games screen shares one value. LoadSelectedGameDetails stores a fresh
        /// Guid here, and LoadDetails compares its own Guid with it at each checkpoint. Any newer
        /// load on any instance, or a reset to Guid.Empty by OnEscape, OnEnter, StopTimer or
        /// UnloadDetails, makes an in-flight load stop early. Example: load A starts, the user
        /// moves on, and load B overwrites the value; A returns at its next comparison and never
        /// writes menu items or music for the old game.
        /// </summary>
        protected static Guid detailsInstance;
        private Game _ActiveGame;
        /// <summary>
        /// Backing field for BackgroundViewModel. Dispose and UnloadDetails write it directly with
        /// null, which raises no BackgroundView notification.
        /// </summary>
        protected PropertyChangedBase backgroundViewModel;
        protected object clearLogo;
        private bool disposed;
        /// <summary>
        /// Set to true in AttachView when the theme contains a video presenter that stretches
        /// video. It is copied into StretchVideo each time ImageVideoView builds a view, and
        /// nothing resets it to false.
        /// </summary>
        private bool fullScreenVideo;
        private bool navigationInProgress;
        /// <summary>
        /// Makes DisposeVideo run once. Each of the three Init overloads clears it, so a screen
        /// that is initialised again can dispose its videos again.
        /// </summary>
        private bool disposing;
        protected FilterType filterType;
        private GameDetailsViewModelBase gameDetailsViewModel;
        /// <summary>
        /// The derived class must assign gamesListViewModel, because the constructor only creates
        /// the menu list and every Init overload dereferences this field. listViewModel holds
        /// whichever of the two lists is on screen; when it equals menuItemsListViewModel, the
        /// screen counts as game details.
        /// </summary>
        protected ListViewModelBase gamesListViewModel;
        protected ListViewModelBase menuItemsListViewModel;
        protected ListViewModelBase listViewModel;
        protected string imagePath;
        protected string backgroundPath;
        protected string videoPath;
        protected TransitionSelector imageTransitionSelector;
        protected TransitionSelector imageVideoTransitionSelector;
        protected TransitionSelector backgroundTransitionSelector;
        protected TransitionSelector detailsTransitionSelector;
        protected TransitionSelector listTransitionSelector;
        protected ImageVideoView imageVideoView;
        protected ImageVideoView backgroundVideoView;
        protected ImageVideoViewModel imageVideoViewModel;
        protected ImageViewModel imageViewModel;
        /// <summary>
        /// Set to true only at the very end of a LoadDetails run that is still current, after its
        /// one-second wait. LoadSelectedGameDetails and UnloadDetails clear it. ShowGameDetails
        /// defers its work while it is false.
        /// </summary>
        protected bool loaded;
        /// <summary>
        /// Records a ShowGameDetails request made before loading finished. The end of LoadDetails
        /// clears it and replays ShowGameDetails through the dispatcher. A second request while one
        /// is pending returns false.
        /// </summary>
        protected bool gameDetailsDelayed;
        /// <summary>
        /// Allows at most one debounce thread from LoadSelectedGameDetails. Later delayed calls
        /// only move its deadline. The thread clears the flag when its wait ends.
        /// </summary>
        protected bool detailThreadStarted;
        protected string name;
        protected Platform platform;

        /// <summary>
        /// The constructor increments it and Dispose(true) decrements it, so it counts instances
        /// created but not yet disposed.
        /// </summary>
        public static int NondisposedCount { get; set; }
        /// <summary>
        /// Serialises the four toggle methods, so two quick presses cannot read the same old flag
        /// value and both write the same result.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Each Init overload calls this to wrap every game, including the placeholder game shown
        /// when nothing matches.
        /// </summary>
        protected abstract GameViewModelBase GetNewGameViewModel(Game game);

        public abstract void OnMoveNext(bool held);

        public abstract void OnMovePrevious(bool held);

        /// <summary>
        /// Only the menu list is created here; see the existing summary on using an Init method
        /// instead. The filter type and platform stored here are replaced by whichever Init
        /// overload runs.
        /// </summary>
        protected GamesViewModelBase(FilterType filterType, Platform platform)
        {
            // Paired with the decrement at the end of Dispose(true). An instance that is never
            // disposed stays counted.
            NondisposedCount++;

            this.platform = platform;
            this.filterType = filterType;
            menuItemsListViewModel = new TextListViewModel();
        }

        #region Properties

        /// <summary>
        /// The menu items are kept in fields so that OnMusicPlaying, OnMusicStopped, PauseVideo,
        /// ResumeVideo, ToggleVideo and the toggle methods can relabel the existing item in place
        /// without rebuilding the menu. LoadDetails creates them again for each game and sets
        /// musicMenuItem and videoMenuItem to null when that item is not offered.
        /// </summary>
        private MenuItemViewModel musicMenuItem;

        private MenuItemViewModel favoriteMenuItem;

        private MenuItemViewModel videoMenuItem;

        private MenuItemViewModel brokenMenuItem;

        private MenuItemViewModel hiddenMenuItem;

        private MenuItemViewModel completedMenuItem;

        /// <summary>
        /// Only stored and announced here; this class never assigns it.
        /// </summary>
        public int TotalGameCount
        {
            get => totalGameCount;
            set
            {
                totalGameCount = value;
                NotifyOfPropertyChange(() => TotalGameCount);
            }
        }

        /// <summary>
        /// Set by Init(Game, Platform). The first LoadDetails after opening a game directly then
        /// follows the game-details music settings instead of the games-list ones, and that run
        /// sets it back to false.
        /// </summary>
        protected bool skipMusic;

        private int totalGameCount;

        /// <summary>
        /// These counters only grow, through NavigationInProgress. Every start and every end
        /// therefore gives a new value with its own change notification, even when the flag flips
        /// back and forth quickly.
        /// </summary>
        private int navigationStartedCounter;

        private int navigationEndedCounter;

        private Point navigationDirection;

        public virtual int Count => gamesListViewModel?.Items?.Count ?? 0;

        public bool IsLoaded => loaded;

        /// <summary>
        /// The time the debounce thread waits for. Each delayed LoadSelectedGameDetails call moves
        /// it to now plus its delay, so rapid calls keep pushing the load back.
        /// </summary>
        private DateTime detailsLoadTime;

        /// <summary>
        /// The Guid of the latest delayed request. The debounce thread only loads it if it still
        /// equals detailsInstance when the wait ends.
        /// </summary>
        private Guid pendingDetailsInstance;

        private string platformTitle;
        public string PlatformTitle
        {
            get => platformTitle;
            set => platformTitle = value;
        }

        public Point NavigationDirection
        {
            get => navigationDirection;
            set
            {
                navigationDirection = value;
                NotifyOfPropertyChange(() => NavigationDirection);
            }
        }

        /// <summary>
        /// Repeated values are ignored, so the counters move only on a real change. Turning
        /// navigation off also resets NavigationDirection to (0, 0).
        /// </summary>
        public bool NavigationInProgress
        {
            get => navigationInProgress;
            set
            {
                if (value == navigationInProgress)
                    return;

                navigationInProgress = value;
                NotifyOfPropertyChange(() => NavigationInProgress);

                if (value)
                {
                    NavigationStartedCounter++;
                }
                else
                {
                    NavigationDirection = new Point(0, 0);
                    NavigationEndedCounter++;
                }
            }
        }

        public int NavigationStartedCounter
        {
            get => navigationStartedCounter;
            set
            {
                if (value == navigationStartedCounter)
                    return;

                navigationStartedCounter = value;
                NotifyOfPropertyChange(() => NavigationStartedCounter);
            }
        }

        public int NavigationEndedCounter
        {
            get => navigationEndedCounter;
            set
            {
                if (value == navigationEndedCounter)
                    return;

                navigationEndedCounter = value;
                NotifyOfPropertyChange(() => NavigationEndedCounter);
            }
        }

        public string KnownPlatformOrPlaylistTitle => platform is null
            ? FilterTitle
            : LocalDbWindows.IsAutoGeneratedArcadeMamePlaylist(platform)
                ? platform.NestedName
                : platform.GetActualPlatformNameFromThisOrParents();

        public string NonPlaylistNonCategoryPlatformTitle => platform?.GetActualPlatformNameFromThisOrParents() ?? FilterTitle;

        /// <summary>
        /// The screen is in details mode exactly when the menu list is the list on show.
        /// ListViewModel raises this property only when a switch crosses that line.
        /// </summary>
        public bool IsInGameDetails => listViewModel == menuItemsListViewModel;

        /// <summary>
        /// Each read builds a new selector from the current theme setting and stores it in the
        /// field. SetSelectorDirections can therefore reach only the selector from the latest read,
        /// and a theme change takes effect on the next read. The four selector properties below
        /// follow the same pattern.
        /// </summary>
        public TransitionSelector BackgroundTransitionSelector =>
            backgroundTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().GameBackgroundTransition);

        public TransitionSelector ImageTransitionSelector =>
            imageTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().GameMainImageTransition);

        public virtual TransitionSelector ImageVideoTransitionSelector =>
            imageVideoTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().GameImageVideoTransition);

        public virtual TransitionSelector GameDetailsTransitionSelector =>
            detailsTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().GameDetailsTransition);

        public TransitionSelector ListTransitionSelector =>
            listTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().GamesListTransition);

        public string Name => name;

        private string searchQuery;
        public string SearchQuery
        {
            get => searchQuery;
            set => searchQuery = value;
        }

        private Playlist filters;
        public Playlist Filters
        {
            get => filters;
            set => filters = value;
        }

        private bool directToGame;
        public bool DirectToGame
        {
            get => directToGame;
            set => directToGame = value;
        }

        private string filterTitle;
        public FilterType FilterType => filterType;

        public Platform Platform => platform;

        public string FilterTitle
        {
            get => filterTitle;

            set => filterTitle = value;
        }

        /// <summary>
        /// A value equal to the current one is ignored. Any other value queues an image load whose
        /// callback, OnImageLoaded, replaces imageViewModel and raises ImageView. UpdateImage and
        /// OnEscape write this property.
        /// </summary>
        protected string ImagePath
        {
            get => imagePath;
            set
            {
                if (imagePath == value) return;
                imagePath = value;
                ImageLoader.Enqueue(value, OnImageLoaded);
            }
        }

        /// <summary>
        /// Each read locates a new view for imageViewModel and binds it. It returns null until the
        /// first image has loaded.
        /// </summary>
        public UIElement ImageView
        {
            get
            {
                if (imageViewModel is null)
                    return null;

                var view = ViewLocator.LocateForModel(imageViewModel, null, null);
                ViewModelBinder.Bind(imageViewModel, view, null);

                return view;
            }
        }

        /// <summary>
        /// While the screen is live, the previous background video view is delay-disposed and
        /// BackgroundView is raised so the view is rebuilt; the BackgroundViewModel property itself
        /// raises nothing. After Dispose, an incoming model is not stored: if it is disposable it
        /// goes to DelayDispose, so a late assignment does not outlive the screen.
        /// </summary>
        public PropertyChangedBase BackgroundViewModel
        {
            get => backgroundViewModel;
            set
            {
                if (!disposed)
                {
                    if (backgroundViewModel == value) return;

                    DelayDispose(backgroundVideoView);
                    backgroundViewModel = value;
                    NotifyOfPropertyChange(() => BackgroundView);
                }
                else
                {
                    if (value is IDisposable disposable)
                        DelayDispose(disposable);
                }
            }
        }

        /// <summary>
        /// Each read builds and binds a new view. When that view is an ImageVideoView it is
        /// remembered in backgroundVideoView, so the next model swap, DisposeVideo or Dispose can
        /// release it. Background video is always stretched.
        /// </summary>
        public UIElement BackgroundView
        {
            get
            {
                if (BackgroundViewModel is null)
                    return null;

                var view = ViewLocator.LocateForModel(BackgroundViewModel, null, null);

                backgroundVideoView = view as ImageVideoView;
                if (backgroundVideoView != null)
                    backgroundVideoView.StretchVideo = true;

                ViewModelBinder.Bind(BackgroundViewModel, view, null);

                return view;
            }
        }

        /// <summary>
        /// Mirrors BackgroundViewModel: after disposal an incoming model is delay-disposed instead
        /// of kept. Otherwise the old imageVideoView is delay-disposed and ImageVideoView is raised
        /// so a view for the new model gets built.
        /// </summary>
        public ImageVideoViewModel ImageVideoViewModel
        {
            get => imageVideoViewModel;
            set
            {
                if (disposed)
                {
                    if (value is IDisposable disposable)
                        DelayDispose(disposable);
                }
                else
                {
                    if (imageVideoViewModel == value) return;

                    DelayDispose(imageVideoView);
                    imageVideoViewModel = value;
                    NotifyOfPropertyChange(() => ImageVideoView);
                }
            }
        }

        /// <summary>
        /// Each read builds a new ImageVideoView and records it in imageVideoView for later
        /// disposal. Its StretchVideo follows fullScreenVideo, which AttachView sets from the
        /// theme.
        /// </summary>
        public UIElement ImageVideoView
        {
            get
            {
                if (ImageVideoViewModel is null)
                    return null;

                imageVideoView = ViewLocator.LocateForModel(ImageVideoViewModel, null, null) as ImageVideoView;
                
                if (imageVideoView != null)
                    imageVideoView.StretchVideo = fullScreenVideo;

                ViewModelBinder.Bind(ImageVideoViewModel, imageVideoView, null);
                return imageVideoView;
            }
        }

        /// <summary>
        /// Built and bound again on every read. GameDetailsViewModel raises this property before
        /// its own notification, so the new view follows a new model.
        /// </summary>
        public UIElement GameDetailsView
        {
            get
            {
                if (GameDetailsViewModel is null)
                    return null;

                var view = ViewLocator.LocateForModel(GameDetailsViewModel, null, null);

                ViewModelBinder.Bind(GameDetailsViewModel, view, null);

                return view;
            }
        }

        /// <summary>
        /// Built and bound again on every read. ListViewModel raises it on every switch between the
        /// games list and the menu list.
        /// </summary>
        public UIElement ListView
        {
            get
            {
                if (ListViewModel is null)
                    return null;

                var view = ViewLocator.LocateForModel(ListViewModel, null, null);

                ViewModelBinder.Bind(ListViewModel, view, null);

                return view;
            }
        }

        /// <summary>
        /// Converts the theme's percentage into the 0 to 1 range. Example: a setting of 80 gives
        /// 0.8.
        /// </summary>
        public double BackgroundFade => Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).BackgroundFade / 100.0;

        /// <summary>
        /// Raises GameDetailsView first so the rebuilt view picks up the new model. Assigning the
        /// same instance again is ignored.
        /// </summary>
        public GameDetailsViewModelBase GameDetailsViewModel
        {
            get => gameDetailsViewModel;
            protected set
            {
                if (gameDetailsViewModel == value) return;
                gameDetailsViewModel = value;
                
                NotifyOfPropertyChange(() => GameDetailsView);
                NotifyOfPropertyChange(() => GameDetailsViewModel);
            }
        }

        /// <summary>
        /// Any change raises ListView, ListViewModel and PageTitle. IsInGameDetails is compared
        /// before and after the change, so it is raised only when the switch enters or leaves the
        /// menu list. OnEscape sets this to null while leaving the screen.
        /// </summary>
        public ListViewModelBase ListViewModel
        {
            get => listViewModel;
            set
            {
                if (listViewModel == value)
                    return;

                var wasInGameDetails = IsInGameDetails;
                listViewModel = value;

                NotifyOfPropertyChange(() => ListView);
                NotifyOfPropertyChange(() => ListViewModel);
                NotifyOfPropertyChange(() => PageTitle);

                if (wasInGameDetails == IsInGameDetails)
                    return;

                NotifyOfPropertyChange(() => IsInGameDetails);
            }
        }

        public string GameDetailsLabel => Strings.LabelGameDetails;

        /// <summary>
        /// In details mode it reads SelectedGame.Title, so the menu list should only be shown while
        /// a game is selected.
        /// </summary>
        public string PageTitle => !IsInGameDetails ? Strings.LabelGamesList : SelectedGame.Title;

        /// <summary>
        /// Opening the index tries to jump to the entry for the selected game. Closing it, having
        /// no list, having no selected game, or finding no entry falls through to a plain
        /// IndexActive assignment on the list.
        /// </summary>
        public virtual bool IndexActive
        {
            get => listViewModel?.IndexActive == true;

            set
            {
                if (listViewModel is not null)
                {
                    if (value)
                    {
                        var game = SelectedGame;

                        if (game is not null)
                        {
                            PropertyChangedBase item = null;

                            // When favourites are listed first, a favourite game sits in the
                            // favourites group, so the "★" entry is the right target rather than a
                            // letter.
                            if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst && game.Favorite)
                            {
                                item = listViewModel.Index.FirstOrDefault(i =>
                                {
                                    var m = i as MenuItemViewModel;
                                    return m is not null && m.Text == "★";
                                });
                            }
                            else
                            {
                                item = listViewModel.Index.FirstOrDefault(i =>
                                    {
                                        var m = i as MenuItemViewModel;
                                        // The target is the upper-cased first character of
                                        // SortTitleOrTitle. Example: "metroid" looks for "M". If
                                        // there is no "M" entry, the "#" entry is used; if that is
                                        // also missing, item stays null.
                                        return m is not null && m.Text == game.SortTitleOrTitle.Substring(0, 1).ToUpper();
                                    }) ??
                                    listViewModel.Index.FirstOrDefault(i =>
                                    {
                                        var m = i as MenuItemViewModel;
                                        return m is not null && m.Text == "#";
                                    });
                            }

                            // OpenIndexTo opens the index already positioned on the entry and
                            // returns, so the plain IndexActive assignment below is skipped.
                            if (item is not null)
                            {
                                listViewModel.OpenIndexTo(item);
                                return;
                            }
                        }
                    }

                    listViewModel.IndexActive = value;
                }
            }
        }

        /// <summary>
        /// A null logo is reported as DependencyProperty.UnsetValue, so a binding treats it as
        /// having no value instead of binding null.
        /// </summary>
        public object ClearLogo
        {
            get => clearLogo ?? DependencyProperty.UnsetValue;
            set
            {
                clearLogo = value;
                NotifyOfPropertyChange(() => ClearLogo);
            }
        }

        /// <summary>
        /// Besides raising its own change, it passes the game to LedBlinky.GameSelect and raises
        /// SelectedItemIndex. LoadDetails sets it once the selected game's details start loading,
        /// so during fast navigation it can lag behind SelectedGame.
        /// </summary>
        public Game ActiveGame
        {
            get => _ActiveGame;
            set
            {
                _ActiveGame = value;
                LedBlinky.GameSelect(_ActiveGame);
                NotifyOfPropertyChange(() => ActiveGame);
                NotifyOfPropertyChange(() => SelectedItemIndex);
            }
        }

        /// <summary>
        /// Gives a one-based position for display. Example: the third item gives 3. It gives 0 when
        /// nothing is selected, and also when the selection is not in Items, because IndexOf
        /// returns -1 and adding 1 makes 0.
        /// </summary>
        public int SelectedItemIndex =>
            SelectedGameViewModel is null
                ? 0
                : gamesListViewModel.Items.IndexOf(SelectedGameViewModel) + 1;

        /// <summary>
        /// The base setter throws, so the selection changes only through
        /// gamesListViewModel.SelectedItem. A derived class may override both accessors.
        /// </summary>
        public virtual Game SelectedGame
        {
            get => SelectedGameViewModel?.Game;
            set => throw new InvalidOperationException();
        }

        /// <summary>
        /// Null when there is no list or when the selected item is not a GameViewModelBase.
        /// </summary>
        protected GameViewModelBase SelectedGameViewModel => gamesListViewModel?.SelectedItem as GameViewModelBase;

        protected MenuItemViewModel SelectedMenuItem => menuItemsListViewModel?.SelectedItem as MenuItemViewModel;

        #endregion Properties

        /// <summary>
        /// Each Init resets the disposing guard, so after the first call nothing more happens until
        /// the screen is initialised again. The two view-model views are disposed at once. The
        /// visual tree is then walked through the dispatcher at Input priority: with
        /// disposeBackground every video control is delay-disposed and each FlowVideo disposed
        /// immediately; otherwise all of them are only paused or stopped, so they can resume later.
        /// </summary>
        public void DisposeVideo(bool disposeBackground)
        {
            if (disposing) return;
            disposing = true;

            Root.Logging.PublishInfo("Disposing videos: Disposing ImageVideoView...");
            imageVideoView?.Dispose();

            Root.Logging.PublishInfo("Disposing videos: Disposing BackgroundVideoView...");
            backgroundVideoView?.Dispose();

            Root.Logging.PublishInfo("Disposing videos: Invoking UI thread...");
            Threading.Invoke(() =>
            {
                // When no view is attached, or the view is not a UserControl, there is no tree to
                // walk and only the two direct disposals above have happened.
                if (View is not System.Windows.Controls.UserControl uc) 
                {
                    Root.Logging.PublishInfo("Disposing videos: Returning because view not found...");
                    return;
                }

                if (disposeBackground)
                {
                    Root.Logging.PublishInfo("Disposing videos: Starting delay dispose process for all video control classes...");

                    foreach (var dependencyObject in GetAllVisualChildren(uc))
                    {
                        switch(dependencyObject)
                        {
                            case Unbroken.ValtaLor.Windows.Controls.VideoControl videoControl:
                                DelayDispose(videoControl);
                                break;
                            case Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl videoControl:
                                DelayDispose(videoControl);
                                break;
                            // A FlowVideo is disposed right away, while the two VideoControl types
                            // go through the timed DelayDispose sequence.
                            case FlowVideo videoControl:
                                videoControl.Dispose();
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    Root.Logging.PublishInfo("Disposing videos: Starting PauseVideo process for all VideoControl classes...");

                    foreach (var dependencyObject in GetAllVisualChildren(uc))
                    {
                        switch(dependencyObject)
                        {
                            case Unbroken.ValtaLor.Windows.Controls.VideoControl videoControl:
                                videoControl.PauseVideo();
                                break;
                            case Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl videoControl:
                                videoControl.PauseVideo();
                                break;
                            case FlowVideo videoControl:
                                videoControl.StopPlay();
                                break;
                            default:
                                break;
                        }
                    }
                }
            }, DispatcherPriority.Input);
        }

        /// <summary>
        /// This is to prevent a crash in VLC when the view model gets disposed.
        /// </summary>
        protected void DelayDispose(BigBox.Controls.VideoControl control)
        {
            // Returns at once when there is no control or the application dispatcher is gone.
            // Otherwise queued work waits 300 ms, mutes the control through Threading.Invoke at
            // Input priority, waits 700 ms more, then disposes it, about one second in all. Before
            // each step it checks the dispatcher again, so nothing is invoked once the application
            // has shut down.
            if (control is null || System.Windows.Application.Current?.Dispatcher is null) return;

            Threading.Queue(() =>
            {
                Thread.Sleep(300);

                if (Application.Current?.Dispatcher is null)
                    return;

                Threading.Invoke(control.Mute, DispatcherPriority.Input);

                Thread.Sleep(700);

                if (Application.Current?.Dispatcher is not null)
                    Threading.Invoke(control.Dispose, DispatcherPriority.Input);
            });
        }

        /// <summary>
        /// Same timed sequence of 300 ms, mute, 700 ms, dispose for the other VideoControl type.
        /// Here Threading.Invoke is called without a priority argument, and the mute step is
        /// skipped rather than ending the work when the dispatcher is gone.
        /// </summary>
        protected void DelayDispose(Unbroken.ValtaLor.Windows.Controls.VideoControl control)
        {
            if (control is null || System.Windows.Application.Current?.Dispatcher is null) return;

            Threading.Queue(() =>
            {
                Thread.Sleep(300);

                if (Application.Current?.Dispatcher is not null)
                    Threading.Invoke(control.Mute);

                Thread.Sleep(700);

                if (Application.Current?.Dispatcher is not null)
                    Threading.Invoke(control.Dispose);
            });
        }

        /// <summary>
        /// Applies the same timed mute-then-dispose sequence to an ImageVideoView. The property
        /// setters and the model swaps use it so that an outgoing view is silenced before it is
        /// released.
        /// </summary>
        protected void DelayDispose(ImageVideoView view)
        {
            if (view is null || System.Windows.Application.Current?.Dispatcher is null) return;
            Threading.Queue(() =>
            {
                Thread.Sleep(300);

                if (Application.Current?.Dispatcher is not null)
                    Threading.Invoke(view.Mute);

                Thread.Sleep(700);

                if (Application.Current?.Dispatcher is not null)
                    Threading.Invoke(view.Dispose);
            });
        }

        /// <summary>
        /// Builds a lazy LINQ query over all DataManager games. Visibility settings come first,
        /// then the filter-type condition, then the search text, and Filters.AutoFilter last. It
        /// returns an empty list when DataManager or its games are missing.
        /// </summary>
        protected IEnumerable<Game> GetGames(FilterType type, string value, string searchQuery, Playlist filters)
        {
            if (Root.DataManager?.Games?.Values is null)
            {
                return new List<Game>();
            }

            var games = Root.DataManager.Games.Values.Cast<Game>().Where(g => g is not null);

            var bigBoxSettings = Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings();
            
            // Because of the "?? false" defaults, missing theme settings mean hidden and broken
            // games are excluded and none of the missing-media filters apply.
            if (!(bigBoxSettings?.ShowHiddenGames ?? false))
            {
                games = games.Where(g => !g.Hide);
            }

            if (!(bigBoxSettings?.ShowBrokenGames ?? false))
            {
                games = games.Where(g => !g.Broken);
            }

            if (bigBoxSettings?.HideGamesMissingVideos ?? false)
            {
                games = games.Where(g => !g.MissingVideo);
            }

            if (bigBoxSettings?.HideGamesMissingClearLogoImage ?? false)
            {
                games = games.Where(g => !g.MissingClearLogoImage);
            }

            if (bigBoxSettings?.HideGamesMissingScreenshotImage ?? false)
            {
                games = games.Where(g => !g.MissingScreenshotImage);
            }

            if (bigBoxSettings?.HideGamesMissingBackgroundImage ?? false)
            {
                games = games.Where(g => !g.MissingBackgroundImage);
            }

            if (bigBoxSettings?.HideGamesMissingBoxFrontImage ?? false)
            {
                games = games.Where(g => !g.MissingBoxFrontImage);
            }

            // Most filter types pass the game's field and the filter value, prefixed with "```",
            // to DataManager.FilteredOutCheckMultiValue or FilteredOutCheckStandardValue, and keep
            // games that check does not filter out. Filter types without a case here add no
            // condition.
            switch (type)
            {
                case FilterType.Genre:
                    games = games.Where(game => !DataManager.FilteredOutCheckMultiValue(game.Genres.ToArray(), "```" + value));
                    break;
                case FilterType.Platform:
                    // The value is first tried as a platform key. A platform whose name is blank
                    // adds no condition at all. Otherwise games must match the platform name with
                    // string.Equals, which is case-sensitive, unlike the case-insensitive match in
                    // Init(Platform, ...).
                    if (Root.DataManager.Platforms.TryGetValue(value, out var platform))
                    {
                        if (!string.IsNullOrWhiteSpace(platform?.Name))
                        {
                            games = games.Where(game => game.Platform?.Equals(platform?.Name) == true);
                        }
                    }
                    else
                    {
                        // If no platform has that key, the first playlist with exactly that name
                        // is used, keeping games its GetGames result contains. When no playlist
                        // matches either, the result is empty, so Init shows the "no games found"
                        // placeholder.
                        var playlist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name?.Equals(value) == true);

                        if (playlist is not null)
                        {
                            games = games.Where(game => playlist.GetGames(false, true, true, true, true, true, true, true).Contains(game));
                        }
                        else
                        {
                            games = new List<Game>();
                        }
                    }
                    break;
                case FilterType.Developer:
                    games = games.Where(game => !DataManager.FilteredOutCheckMultiValue(game.Developers, "```" + value));
                    break;
                case FilterType.Publisher:
                    games = games.Where(game => !DataManager.FilteredOutCheckMultiValue(game.Publishers, "```" + value));
                    break;
                case FilterType.Rating:
                    games = games.Where(game => !DataManager.FilteredOutCheckStandardValue(game.Rating, "```" + value));
                    break;
                case FilterType.PlayMode:
                    games = games.Where(game => !DataManager.FilteredOutCheckMultiValue(game.PlayModes, "```" + value));
                    break;
                case FilterType.Region:
                    games = games.Where(game => !DataManager.FilteredOutCheckStandardValue(game.Region, "```" + value));
                    break;
                case FilterType.Series:
                    games = games.Where(game => !DataManager.FilteredOutCheckMultiValue(game.SeriesValues, "```" + value));
                    break;
                case FilterType.Status:
                    games = games.Where(game => !DataManager.FilteredOutCheckStandardValue(game.Status, "```" + value));
                    break;
                case FilterType.Source:
                    games = games.Where(game => !DataManager.FilteredOutCheckStandardValue(game.Source, "```" + value));
                    break;
            }

            // An empty or null query adds no condition. UseOldSearchSyntax is inverted to pick the
            // search syntax mode passed to SearchValueFound.
            if (!string.IsNullOrEmpty(searchQuery))
            {
                games = games.Where(game =>
                        Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound(searchQuery, game,
                            !Root.DataManager.Settings.UseOldSearchSyntax));
            }

            if (!(filters is null))
            {
                games = filters.AutoFilter(games);
            }

            // The query runs only when Init enumerates it, so it sees DataManager state at that
            // moment, not at the time of this call.
            return games;
        }

        /// <summary>
        /// Resets the screen for a filter value such as a genre or a platform name. It fills the
        /// list through GetGames, sorts it, adds a placeholder when nothing matches, selects the
        /// first item, and shows the games list.
        /// </summary>
        public virtual void Init(FilterType type, string value, string searchQuery, Playlist filters)
        {
            disposing = false;
            
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            // PlatformTitle is set only for Platform filters. GetImageType and OnSwitchImageType
            // need it to be non-null before they use a platform's own image type.
            PlatformTitle = type == FilterType.Platform ? value : null;
            
            SearchQuery = searchQuery;
            Filters = filters;
            
            DirectToGame = false;
            gamesListViewModel.Items = new BindableCollection<PropertyChangedBase>();
            // The same upper-cased value, in the current culture, serves as list title and
            // FilterTitle, and only when the theme shows list titles; otherwise both are null.
            gamesListViewModel.Title = settings.ShowGamesListTitle ? value.ToUpper(CultureInfo.CurrentCulture) : null;
            menuItemsListViewModel.Items = new BindableCollection<PropertyChangedBase>();

            filterType = type;
            name = value;
            FilterTitle = settings.ShowGamesListTitle ? value.ToUpper(CultureInfo.CurrentCulture) : null;
            NotifyOfPropertyChange(() => FilterTitle);
            
            var games = GetGames(type, value, searchQuery, filters);

            // Favourites come first, then games in sort-title order. Example: favourites Zork and
            // Asteroids and a non-favourite Pong give Asteroids, Zork, Pong. Without the setting
            // the order is just Asteroids, Pong, Zork.
            if (settings.ShowFavoritedGamesFirst)
            {
                foreach (var game in games
                    .OrderByDescending(game => game.Favorite)
                    .ThenBy(game => game.SortTitleOrTitle))
                {
                    gamesListViewModel.Items.Add(GetNewGameViewModel(game));
                }
            }
            else
            {
                foreach (var game in games.OrderBy(game => game.SortTitleOrTitle))
                {
                    gamesListViewModel.Items.Add(GetNewGameViewModel(game ));
                }
            }

            // A placeholder Game whose title is the "no games found" label and whose Platform is
            // empty keeps the list non-empty. The selection, PageTitle and index logic therefore
            // always have an item to work on.
            if (gamesListViewModel.Items.Count == 0)
            {
                gamesListViewModel.Items.Add(
                    GetNewGameViewModel(new Game
                    {
                        Title = Strings.LabelNoGamesWereFound,
                        Platform = string.Empty
                    }));
            }

            gamesListViewModel.SelectedItem = gamesListViewModel.Items.Count > 0 ? gamesListViewModel.Items[0] : null;

            // Switching to the games list raises ListView, ListViewModel and PageTitle. Count is
            // raised separately because it depends on the new Items.
            ListViewModel = gamesListViewModel;
            NotifyOfPropertyChange(() => Count);
        }

        /// <summary>
        /// Loads a platform or playlist. A Playlist supplies its own games; any other platform is
        /// matched by name. Both paths then go through the same visibility checks, and the
        /// selection is restored from the platform's LastGameId, which SaveLastGame records.
        /// </summary>
        public virtual void Init(Platform plat, string searchQuery, Playlist filters)
        {
            disposing = false;

            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            PlatformTitle = plat.Name;
            SearchQuery = searchQuery;
            Filters = filters;

            DirectToGame = false;
            gamesListViewModel.Items = new BindableCollection<PropertyChangedBase>();
            // With GamesListPlatformClearLogos on, the list shows a randomly chosen clear logo of
            // the platform, so it can differ each time the screen is initialised.
            gamesListViewModel.LogoPath = settings.GamesListPlatformClearLogos ? plat.GetBigBoxPlatformRandomClearLogoImagePath() : null;
            gamesListViewModel.Title = settings.ShowGamesListTitle ? plat.Name.ToUpper(CultureInfo.CurrentCulture) : null;
            menuItemsListViewModel.Items = new BindableCollection<PropertyChangedBase>();

            filterType = FilterType.Platform;
            platform = plat;
            // The list title uses plat.Name, while FilterTitle uses plat.NestedName.
            FilterTitle = settings.ShowGamesListTitle ? plat.NestedName.ToUpper(CultureInfo.CurrentCulture) : null;
            NotifyOfPropertyChange(() => FilterTitle);

            IEnumerable<Game> games;

            // The playlist's GetGames receives the theme's visibility flags itself, and search and
            // filters are applied afterwards. With favourites first, only the favourite grouping
            // is applied. OrderByDescending is a stable sort, so the playlist's own order is kept
            // inside each group.
            if (plat is Playlist p)
            {
                games = p.GetGames(true, settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage);

                if (!string.IsNullOrEmpty(searchQuery))
                {
                    games = games.Where(g => Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound(searchQuery, g, !Root.DataManager.Settings.UseOldSearchSyntax));
                }

                if (!(filters is null))
                {
                    games = filters.AutoFilter(games);
                }

                if (settings.ShowFavoritedGamesFirst)
                {
                    games = games.OrderByDescending(game => game.Favorite).ToList();
                }
            }
            else
            {
                // Every DataManager game whose Platform equals plat.Name, ignoring case, and that
                // matches the search when one is given. Filters come next, then the same
                // favourite-first and sort-title ordering as the other Init overload.
                games = Root.DataManager.Games.Values
                    .Cast<Game>()
                    .Where(g => (string.IsNullOrEmpty(searchQuery) || Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound(searchQuery, g, !Root.DataManager.Settings.UseOldSearchSyntax))
                        && string.Equals(g.Platform, plat.Name, StringComparison.OrdinalIgnoreCase));

                if (!(filters is null))
                {
                    games = filters.AutoFilter(games);
                }

                if (settings.ShowFavoritedGamesFirst)
                {
                    games = games
                        .OrderByDescending(game => game.Favorite)
                        .ThenBy(game => game.SortTitleOrTitle);
                }
                else
                {
                    games = games.OrderBy(game => game.SortTitleOrTitle);
                }
            }

            // The hidden, broken and missing-media checks are applied again for both branches. The
            // resulting list follows these settings even where the playlist's GetGames already
            // applied them.
            foreach (var game in games)
            {
                if (!settings.ShowHiddenGames && game.Hide)
                    continue;

                if (!settings.ShowBrokenGames && game.Broken)
                    continue;

                if (settings.HideGamesMissingVideos && game.MissingVideo)
                    continue;

                if (settings.HideGamesMissingClearLogoImage && game.MissingClearLogoImage)
                    continue;

                if (settings.HideGamesMissingScreenshotImage && game.MissingScreenshotImage)
                    continue;

                if (settings.HideGamesMissingBackgroundImage && game.MissingBackgroundImage)
                    continue;

                if (settings.HideGamesMissingBoxFrontImage && game.MissingBoxFrontImage)
                    continue;

                gamesListViewModel.Items.Add(GetNewGameViewModel(game));
            }

            if (gamesListViewModel.Items.Count == 0)
            {
                gamesListViewModel.Items.Add(GetNewGameViewModel(new Game
                {
                    Title = Strings.LabelNoGamesWereFound,
                    Platform = string.Empty
                }));
            }

            // Example: when LastGameId matches the third game, that game is selected. When
            // LastGameId is empty or no longer in the list, for instance because the game is now
            // hidden, the first item is selected instead.
            var items = gamesListViewModel.Items.ToList();
            GameViewModelBase game2 = !string.IsNullOrEmpty(plat.LastGameId) ? items.Cast<GameViewModelBase>().FirstOrDefault(i => i?.Game?.Id == plat.LastGameId) : null;

            if (game2 is null)
            {
                gamesListViewModel.SelectedItem = items.Count > 0 ? items[0] : null;
            }
            else
            {
                gamesListViewModel.SelectedItem = game2;
            }

            ListViewModel = gamesListViewModel;
            NotifyOfPropertyChange(() => Count);
        }

        /// <summary>
        /// Opens one game directly in details mode. The list holds just that game and the menu list
        /// is shown straight away. Its items stay empty until a LoadDetails run fills them, because
        /// this method does not start one.
        /// </summary>
        public virtual void Init(Game game, Platform plat)
        {
            disposing = false;
            
            platform = plat;

            SearchQuery = null;
            // With DirectToGame set, OnEscape leaves the screen instead of returning to the list,
            // and CanReturnToGamesList reports false.
            DirectToGame = true;
            skipMusic = true;
            gamesListViewModel.Items = new BindableCollection<PropertyChangedBase>();
            menuItemsListViewModel.Items = new BindableCollection<PropertyChangedBase>();

            gamesListViewModel.Items.Add(GetNewGameViewModel(game));
            gamesListViewModel.SelectedItem = gamesListViewModel.Items[0];

            ListViewModel = menuItemsListViewModel;

            PlatformTitle = game.Platform;
            NotifyOfPropertyChange(() => Count);
        }

        public virtual void RefreshGameImages()
        {
            UpdateImage(GetImageType());
        }

        protected virtual void RefreshGameImages(string imageType)
        {
            UpdateImage(imageType);
        }

        /// <summary>
        /// Serves as the after-play and after-edit callback passed to PlayGame, the menu actions
        /// and the star-rating popup. If the game is no longer in DataManager it does nothing.
        /// Otherwise it swaps in the current record, reloads details at once without the debounce
        /// delay, and resumes the VideoControl instances; FlowVideo controls are not touched here.
        /// </summary>
        public virtual void RefreshGame()
        {
            if(!Root.DataManager.Games.ContainsKey(SelectedGameViewModel.Game.Id))
                return;

            SelectedGameViewModel.Game = (Game)Root.DataManager.Games[SelectedGameViewModel.Game.Id];
            LoadSelectedGameDetails(0);
            Threading.Invoke(ResumeVideoControls, DispatcherPriority.Input);
        }

        /// <summary>
        /// Picks the main image of the selected game for the given image type.
        /// </summary>
        /// <param name="imageType">The image type to show</param>
        /// <param name="updateModel">Whether to update the <see cref="ImagePath"/> of the model or just return the queried image path</param>
        public virtual string UpdateImage(string imageType, bool updateModel = true)
        {
            // With no selected game it returns null and leaves ImagePath alone. An unrecognised
            // imageType leaves the path null, and with updateModel that null is still written to
            // ImagePath.
            var game = SelectedGameViewModel?.Game;
            if (game != null)
            {
                var imagePath = default(string);

                if (imageType == "Boxes")
                {
                    // ShowBack, which FlipBox toggles, chooses back or front art for "Boxes" and
                    // for "Carts". The 3D, screenshot, logo, banner and marquee types ignore it.
                    imagePath = !game.ShowBack
                        ? game.GetActualRandomFrontImage()
                        : game.GetActualRandomBackImage();
                }
                else if (imageType == "3D Boxes")
                {
                    imagePath = game.GetActualRandom3dImage();
                }
                else if (imageType == "Carts")
                {
                    imagePath = game.ShowBack
                        ? game.GetActualRandomCartBackImage()
                        : game.GetActualRandomCartFrontImage();
                }
                else if (imageType == "3D Carts")
                {
                    imagePath = game.GetActualRandomCart3dImage();
                }
                else if (imageType == "Screenshots")
                {
                    imagePath = game.GetActualRandomScreenshotImage();
                }
                else if (imageType == "Clear Logos")
                {
                    imagePath = game.GetRandomImageFilePath("Clear Logo");
                }
                else if (imageType == "Steam Banners")
                {
                    imagePath = game.GetRandomImageFilePath("Steam Banner");
                }
                else if (imageType == "Marquees")
                {
                    imagePath = game.GetActualRandomMarqueeImage();
                }

                if (updateModel)
                    ImagePath = imagePath;

                return imagePath;
            }
            return null;
        }

        /// <summary>
        /// Each fullscreen viewer pauses this screen's videos first, so two videos are not heard at
        /// once.
        /// </summary>
        public virtual void ViewImagesFullscreen()
        {
            if (App.MainViewModel is null || SelectedGameViewModel is null)
                return;

            PauseVideo();
            App.MainViewModel.ShowImages(SelectedGameViewModel.Game, this);
        }

        /// <summary>
        /// Uses ActiveGame, which LoadDetails sets, rather than the current selection, so the model
        /// shown belongs to the game whose details were loaded.
        /// </summary>
        public virtual void ViewFlowModelFullscreen()
        {
            if (App.MainViewModel is null || ActiveGame is null)
                return;

            PauseVideo();
            App.MainViewModel.ShowFlowModelFullscreen(ActiveGame);
        }

        public void ViewVideoFullscreen()
        {
            if (App.MainViewModel is null || SelectedGameViewModel is null)
                return;

            PauseVideo();
            App.MainViewModel.ShowVideo(SelectedGameViewModel.Game);
        }

        /// <summary>
        /// Pausing videos on deactivation and resetting the music label keeps the screen ready to
        /// resume in OnActivated.
        /// </summary>
        public override void OnDeactivated()
        {
            PauseVideo();
            OnMusicStopped();
        }

        /// <summary>
        /// Flips only when the other face has an image, then refreshes the image with the current
        /// image type. Example: ShowBack is false and the game has no back image, so nothing
        /// changes.
        /// </summary>
        public virtual void FlipBox()
        {
            if (SelectedGameViewModel is null) return;
            if (SelectedGameViewModel.Game.ShowBack && !string.IsNullOrEmpty(SelectedGameViewModel.Game.GetActualRandomFrontImage())
            || !SelectedGameViewModel.Game.ShowBack && !string.IsNullOrEmpty(SelectedGameViewModel.Game.GetActualRandomBackImage()))
            {
                SelectedGameViewModel.Game.ShowBack = !SelectedGameViewModel.Game.ShowBack;
                UpdateImage(GetImageType());
            }
        }

        /// <summary>
        /// Passes the re-layout request on to the details model and the current list.
        /// </summary>
        public override void Remeasure()
        {
            GameDetailsViewModel?.Remeasure();
            ListViewModel?.Remeasure();
        }

        /// <summary>
        /// Records the selected game on the platform, category or playlist it was picked from,
        /// through a background reload-and-save. It runs only for Platform filters, and not in
        /// attract mode.
        /// </summary>
        public void SaveLastGame()
        {
            if (filterType == FilterType.Platform && !PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                // The id and platform are captured now, because the selection and the platform
                // field can change before the background delegate runs.
                string lastGameId = SelectedGame?.Id;
                var lastPlatform = platform;

                if (!string.IsNullOrEmpty(lastGameId) && lastPlatform is not null)
                {
                    Root.DataManager.BackgroundReloadSave(() =>
                    {
                        // Playlists are looked up by PlaylistId and return early. Categories are
                        // looked up by name in PlatformCategories, and any other platform by name
                        // in Platforms. With RememberLastGame off, the stored id is cleared to
                        // null instead.
                        if (lastPlatform is Playlist playlist)
                        {
                            if (Root.DataManager.Playlists.TryGetValue(playlist.PlaylistId, out var pl))
                            {
                                pl.LastGameId = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberLastGame ? lastGameId : null;
                            }

                            return;
                        }

                        switch (lastPlatform)
                        {
                            case PlatformCategory category:
                                if (Root.DataManager.PlatformCategories.TryGetValue(category.Name, out var pc))
                                {
                                    pc.LastGameId = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberLastGame ? lastGameId : null;
                                }
                                break;
                            default:
                                if (Root.DataManager.Platforms.TryGetValue(lastPlatform.Name, out var p))
                                {
                                    p.LastGameId = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberLastGame ? lastGameId : null;
                                }
                                break;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Returns false when the key is not handled. Leaving works in stages: an open index closes
        /// first, then details mode returns to the list, then an open index on the games list
        /// closes. Only after that does the screen stop music, release videos, clear its lists and
        /// navigate away.
        /// </summary>
        public override bool OnEscape(bool held)
        {
            if (!IndexActive)
            {
                if (SelectedGame is null)
                    return false;

                var previousModelIsSystemMenu = App.MainViewModel.GetNavigationManager().PreviousModelIsSystemMenu;
                var requireHoldToBackToSystemMenu =
                    Root.DataManager.GetCurrentThemeSpecificBigBoxSettings()?.RequireHoldToBackToSystem ?? false;

                // Example: the previous screen is the system menu and RequireHoldToBackToSystem is
                // on. A quick press returns false and changes nothing, while a held press goes on
                // to leave.
                if (previousModelIsSystemMenu && !held && requireHoldToBackToSystemMenu)
                    return false;

                // Clearing detailsInstance cancels any LoadDetails in progress before the screen
                // changes state. The flow-image queues are emptied only from the games list, while
                // the thumbnail queues are always emptied.
                detailsInstance = Guid.Empty;
                FlowVideo.ClearLoadingQueue();

                if (!IsInGameDetails)
                    FlowImageManager.EmptyWorkerQueues();

                ThumbnailManager.EmptyWorkerQueues();
                SaveLastGame();
                SetSelectorDirections(true);

                // This is the same test as CanReturnToGamesList: details opened from the list go
                // back to the list. Details reached through Init(Game, Platform) skip this branch.
                if (ListViewModel == menuItemsListViewModel && !DirectToGame)
                {
                    ListViewModel = gamesListViewModel;
                    PreviousPage = App.MainViewModel.PreviousViewModelTitle;
                }
                else
                {
                    if (gamesListViewModel.IndexActive)
                    {
                        gamesListViewModel.IndexActive = false;
                    }
                    else
                    {
                        detailsInstance = Guid.Empty;

                        // Music is stopped and background music resumed, unless this screen opened
                        // a game directly on top of another games screen; in that case the music
                        // keeps playing for the screen below.
                        if (!DirectToGame || !(App.MainViewModel.PreviousViewModel is GamesViewModelBase))
                        {
                            Music.StopAndResumeBackground();
                            OnMusicStopped();
                        }

                        // Going back to the system menu only pauses videos. Every other exit
                        // disposes them, including the delayed disposal of each video control.
                        if (previousModelIsSystemMenu)
                            PauseVideo();
                        else
                            DisposeVideo(true);

                        // A Search-filter screen with an empty query keeps its list, details and
                        // image. Every other exit clears them so the screen shows nothing while it
                        // leaves.
                        if (filterType != FilterType.Search || !string.IsNullOrEmpty(SearchQuery))
                        {
                            ListViewModel = null;
                            GameDetailsViewModel = null;
                            ImagePath = null;
                        }

                        if (previousModelIsSystemMenu && requireHoldToBackToSystemMenu)
                            App.MainViewModel.ShowSystem(false);
                        else
                            App.MainViewModel.Back();
                    }
                }
            }
            else
            {
                IndexActive = false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when a deferred request is already pending. Before loading finishes it
        /// only records the request, returns true, and LoadDetails replays it. After loading it
        /// switches to the menu list and may start game music.
        /// </summary>
        public virtual bool ShowGameDetails()
        {
            if (gameDetailsDelayed)
                return false;

            if (!loaded)
            {
                gameDetailsDelayed = true;
                return true;
            }

            var bigBoxSettings = Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings();
            if (bigBoxSettings is null || SelectedGameViewModel is null)
                return false;

            ListViewModel = menuItemsListViewModel;

            // Music starts automatically only when AutoPlayMusicGameDetails is on, the user is not
            // playing music by hand, and there is either no video (no model, or VideoPath unset)
            // or music takes priority. Both video models are muted in that case even when the game
            // has no music file.
            if (bigBoxSettings.AutoPlayMusicGameDetails && !Music.IsManuallyPlaying && (ImageVideoViewModel is null || ImageVideoViewModel.VideoPath == DependencyProperty.UnsetValue || bigBoxSettings.PrioritizeMusicOverVideoAudio))
            {
                if (!string.IsNullOrEmpty(SelectedGameViewModel.Game.GetMusicPath()))
                    new PlayMusicMenuAction(SelectedGameViewModel.Game, OnMusicPlaying, OnMusicStopped, true).ForcePlay();

                ImageVideoViewModel?.Mute();

                if (BackgroundViewModel is ImageVideoViewModel imgViewModel)
                    imgViewModel.Mute();
            }

            return true;
        }

        /// <summary>
        /// Clearing detailsInstance cancels any load in flight before LoadSelectedGameDetails may
        /// start a new one. Enter sets the transition direction backwards, the opposite of PageDown
        /// and Escape.
        /// </summary>
        public override bool OnEnter()
        {
            detailsInstance = Guid.Empty;
            SetSelectorDirections(false);

            if (ListViewModel == menuItemsListViewModel)
            {
                // In details mode Enter runs the selected menu item's action.
                SelectedMenuItem?.Action?.OnEnter();
            }
            else if (gamesListViewModel.IndexActive == false)
            {
                var bigBoxSettings = Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings();

                if (bigBoxSettings is not null && SelectedGameViewModel is not null)
                {
                    // When SkipGameDetailsScreen is on, Enter launches the game at once instead of
                    // opening details.
                    if (!bigBoxSettings.SkipGameDetailsScreen)
                    {
                        ListViewModel = menuItemsListViewModel;
                        PreviousPage = App.MainViewModel.PreviousViewModelTitle;

                        // Details already marked loaded are reused as they are, and a new load
                        // starts only when they are not.
                        if (!IsLoaded)
                            LoadSelectedGameDetails(0);

                        if (bigBoxSettings.AutoPlayMusicGameDetails && !Music.IsManuallyPlaying && (ImageVideoViewModel is null || ImageVideoViewModel.VideoPath == DependencyProperty.UnsetValue || bigBoxSettings.PrioritizeMusicOverVideoAudio))
                        {
                            new PlayMusicMenuAction(SelectedGameViewModel.Game, OnMusicPlaying, OnMusicStopped, true).ForcePlay();
                            ImageVideoViewModel?.Mute();

                            if (BackgroundViewModel is ImageVideoViewModel imgViewModel)
                                imgViewModel.Mute();
                        }
                    }
                    else
                    {
                        Play();
                    }
                }
            }
            else
            {
                // With the index open, Enter acts on the highlighted entry. "🔎" opens the search
                // popup, "☷" opens the filter popup with the current Filters, and any other entry
                // just closes the index.
                var menuItem = gamesListViewModel.SelectedIndex as MenuItemViewModel;
                
                if (menuItem?.Text == "🔎")
                {
                    gamesListViewModel.IndexActive = false;
                    App.MainViewModel.ShowSearchPopup();
                }
                else if (menuItem?.Text == "☷")
                {
                    gamesListViewModel.IndexActive = false;
                    App.MainViewModel.ShowFilterPopup(Filters);
                }
                else
                {
                    gamesListViewModel.IndexActive = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Relabels the music item. When a real video is present and music does not take priority,
        /// the videos are paused and the video item is relabelled to offer playback again.
        /// </summary>
        public void OnMusicPlaying()
        {
            if (musicMenuItem is not null)
                musicMenuItem.Text = Strings.LabelStopMusic;

            if (ImageVideoViewModel is not null && ImageVideoViewModel.VideoPath != DependencyProperty.UnsetValue)
            {
                if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().PrioritizeMusicOverVideoAudio)
                {
                    PauseVideo();

                    if (videoMenuItem is not null)
                        videoMenuItem.Text = Strings.LabelPlayVideo;
                }
            }
        }

        /// <summary>
        /// Only the label changes here. Stopping playback is done by the callers, for example
        /// through Music.StopAndResumeBackground.
        /// </summary>
        public void OnMusicStopped()
        {
            if (musicMenuItem is not null)
                musicMenuItem.Text = Strings.LabelPlayMusic;
        }

        /// <summary>
        /// Launches the selected game through MainViewModel, passing PauseVideo and RefreshGame as
        /// callbacks. The placeholder shown for an empty list is also a game with a Game object, so
        /// it passes the null check.
        /// </summary>
        public virtual void Play()
        {
            if (SelectedGameViewModel?.Game is null)
                return;

            App.MainViewModel.PlayGame(SelectedGameViewModel.Game, null, PauseVideo, RefreshGame, null, null, false);
        }

        /// <summary>
        /// First resumes the two video view models, then relabels the video item, then resumes
        /// every video control and FlowVideo in the visual tree through the dispatcher at Input
        /// priority.
        /// </summary>
        public void ResumeVideo()
        {
            if (BackgroundViewModel is ImageVideoViewModel imgViewModel)
                imgViewModel.ResumeVideo();

            ImageVideoViewModel?.ResumeVideo();

            if (videoMenuItem is not null)
                videoMenuItem.Text = Strings.LabelStopVideo;

            Threading.Invoke(ResumeAllVideos, DispatcherPriority.Input);
        }

        /// <summary>
        /// The reverse of ResumeVideo: pauses both video models, relabels the item to offer
        /// playback, and pauses or stops every video control in the view through the dispatcher.
        /// </summary>
        public void PauseVideo()
        {
            (BackgroundViewModel as ImageVideoViewModel)?.PauseVideo();
            ImageVideoViewModel?.PauseVideo();

            if (videoMenuItem is not null)
                videoMenuItem.Text = Strings.LabelPlayVideo;

            Threading.Invoke(PauseAllVideos, DispatcherPriority.Input);
        }

        /// <summary>
        /// Starts the selected game's music on demand. Its last argument is false, whereas the
        /// automatic starts in ShowGameDetails, OnEnter and LoadDetails pass true.
        /// </summary>
        public virtual void PlayMusic()
        {
            if (SelectedGameViewModel is null)
                return;

            new PlayMusicMenuAction(SelectedGameViewModel.Game, OnMusicPlaying, OnMusicStopped, false).ForcePlay();
        }

        /// <summary>
        /// Moves the selection one visible page forward in whichever list is shown and returns true
        /// only when the selection changes. The target is curIndex + ItemsVisible - 1, clamped to
        /// the last item. Example: ItemsVisible 10, current 5, 50 items gives 14; current 45 gives
        /// 49.
        /// </summary>
        public override bool OnPageDown()
        {
            SetSelectorDirections(true);

            if (ListViewModel?.Items != null)
            {
                int curIndex;
                int newIndex;

                if (ListViewModel == menuItemsListViewModel)
                {
                    if (menuItemsListViewModel?.Items != null)
                    {
                        // When the selection is not in the list, IndexOf gives -1 and the key is
                        // reported as not handled.
                        if ((curIndex = menuItemsListViewModel.Items.IndexOf(SelectedMenuItem)) >= 0 &&
                            menuItemsListViewModel.Items.Count > 0)
                        {
                            if ((newIndex = (menuItemsListViewModel.ItemsVisible + curIndex < menuItemsListViewModel.Items.Count)
                                ? menuItemsListViewModel.ItemsVisible + curIndex - 1
                                : menuItemsListViewModel.Items.Count - 1) >= 0 && newIndex < menuItemsListViewModel.Items.Count)
                            {
                                var newItem = menuItemsListViewModel.Items[newIndex];

                                // Returns false when the target is already selected, for example
                                // when the last item is already selected.
                                if (menuItemsListViewModel.SelectedItem == newItem)
                                    return false;

                                menuItemsListViewModel.SelectedItem = newItem;
                                return true;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }
                else
                {
                    if (gamesListViewModel?.Items is not null)
                    {
                        if ((curIndex = gamesListViewModel.Items.IndexOf(SelectedGameViewModel)) >= 0 &&
                            gamesListViewModel.Items.Count > 0)
                        {
                            if ((newIndex = (gamesListViewModel.ItemsVisible + curIndex >= gamesListViewModel.Items.Count)
                                ? gamesListViewModel.Items.Count - 1
                                : gamesListViewModel.ItemsVisible + curIndex - 1) >= 0 && newIndex < gamesListViewModel.Items.Count)
                            {
                                var newGameVM = gamesListViewModel.Items[newIndex];

                                if (gamesListViewModel.SelectedItem == newGameVM)
                                    return false;

                                gamesListViewModel.SelectedItem = newGameVM;
                                return true;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves one visible page back. When curIndex is greater than ItemsVisible the target is
        /// curIndex - ItemsVisible + 1, otherwise 0. Example: ItemsVisible 10 and current 25 gives
        /// 16; current 10 gives 0 because 10 is not greater than 10.
        /// </summary>
        public override bool OnPageUp()
        {
            SetSelectorDirections(false);

            if (ListViewModel?.Items is null)
                return false;

            int newIndex;
            int curIndex;

            if (ListViewModel == menuItemsListViewModel)
            {
                if (menuItemsListViewModel?.Items != null)
                {
                    if ((curIndex = menuItemsListViewModel.Items.IndexOf(SelectedMenuItem)) >= 0 && menuItemsListViewModel.Items.Count > 0)
                    {
                        if ((newIndex = (curIndex > menuItemsListViewModel.ItemsVisible)
                            ? curIndex - menuItemsListViewModel.ItemsVisible + 1
                            : 0) >= 0 && newIndex < menuItemsListViewModel.Items.Count)
                        {
                            var newItem = menuItemsListViewModel.Items[newIndex];

                            if (menuItemsListViewModel.SelectedItem == newItem)
                                return false;

                            menuItemsListViewModel.SelectedItem = newItem;
                            return true;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }
            else
            {
                if (gamesListViewModel?.Items is not null)
                {
                    if ((curIndex = gamesListViewModel.Items.IndexOf(SelectedGameViewModel)) >= 0 &&
                        gamesListViewModel.Items.Count > 0)
                    {
                        if ((newIndex = (curIndex > gamesListViewModel.ItemsVisible)
                            ? curIndex - gamesListViewModel.ItemsVisible + 1
                            : 0) >= 0 && newIndex < gamesListViewModel.Items.Count)
                        {
                            var newGameVM = gamesListViewModel.Items[newIndex];

                            if (gamesListViewModel.SelectedItem == newGameVM)
                                return false;

                            gamesListViewModel.SelectedItem = newGameVM;
                            return true;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// Toggles the background video model when the background is an ImageVideoViewModel, and
        /// the foreground model otherwise. Starting playback reads the game's video path again,
        /// shows video instead of the image and resumes. It relabels videoMenuItem without a null
        /// check, since this action is attached only to that item.
        /// </summary>
        private void ToggleVideo()
        {
            var viewModel = BackgroundViewModel as ImageVideoViewModel;

            if (viewModel is null)
            {
                if (ImageVideoViewModel is null) return;

                if (ImageVideoViewModel.VideoPlaying)
                {
                    ImageVideoViewModel.PauseVideo();
                    Threading.Invoke(StopFlowVideos, DispatcherPriority.Input);
                    videoMenuItem.Text = Strings.LabelPlayVideo;
                }
                else
                {
                    string videoPath = SelectedGameViewModel.Game.GetVideoPath(false);

                    if (!string.IsNullOrEmpty(videoPath))
                    {
                        ImageVideoViewModel.VideoPath = videoPath;
                        ImageVideoViewModel.VideoVisibility = Visibility.Visible;
                        ImageVideoViewModel.ImageVisibility = Visibility.Hidden;
                        ImageVideoViewModel.ResumeVideo();
                        Threading.Invoke(ResumeFlowVideos, DispatcherPriority.Input);
                        videoMenuItem.Text = Strings.LabelStopVideo;
                    }
                }
            }
            else
            {
                if (viewModel.VideoPlaying)
                {
                    viewModel.PauseVideo();

                    Threading.Invoke(StopBackgroundFlowVideos, DispatcherPriority.Input);
                    videoMenuItem.Text = Strings.LabelPlayVideo;
                }
                else
                {
                    var videoPath = SelectedGameViewModel.Game.GetVideoPath(false);

                    if (!string.IsNullOrEmpty(videoPath))
                    {
                        viewModel.VideoPath = videoPath;
                        viewModel.VideoVisibility = Visibility.Visible;
                        viewModel.ImageVisibility = Visibility.Hidden;
                        viewModel.ResumeVideo();
                        Threading.Invoke(ResumeBackgroundFlowVideos, DispatcherPriority.Input);
                        videoMenuItem.Text = Strings.LabelStopVideo;
                    }
                }
            }
        }

        /// <summary>
        /// Builds everything for the selected game: ActiveGame, marquee, main image, logo and
        /// title, details model, video and background models, music and the menu items. It compares
        /// detailsInstance with its own Guid after nearly every step, so a newer navigation stops
        /// it part-way. It ends with a one-second Thread.Sleep on the thread that runs it.
        /// </summary>
        protected virtual void LoadDetails(Guid instance)
        {
            // Always true here, so the additional-application loop below stops at the first manual
            // entry.
            var shouldQueuePlugins = true;
            var bigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            if (detailsInstance != instance)
                return;

            var game = SelectedGameViewModel?.Game;

            if (game is null)
                return;

            // A load that finishes while another non-popup screen is active is dropped. The same
            // test is repeated after plugins are notified.
            if (App.MainViewModel.NonPopupActiveViewModel != this)
                return;

            // Called before the titles and rating text below are formatted with
            // CultureInfo.CurrentCulture.
            Culture.ApplySavedCulture(null);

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

            menuItemsListViewModel.LogoPath = bigBoxSettings.GameDetailsClearLogos ? game.GetRandomImageFilePath("Clear Logo") : null;
            menuItemsListViewModel.Title = bigBoxSettings.ShowGameMenuTitle ? game.Title.ToUpper(CultureInfo.CurrentCulture) : null;

            if (detailsInstance != instance)
                return;

            // The old details model is handed to delayed disposal before the new one is assigned,
            // so the view never binds to a model that has already been disposed.
            ChildViewModelBase.DelayDispose(GameDetailsViewModel);
            GameDetailsViewModel = new GameDetailsViewModel(game, filterType);

            if (detailsInstance != instance)
                return;

            videoPath = game.GetVideoPath(false);

            if (detailsInstance != instance)
                return;

            // The first screenshot becomes the still image for the video models. The window-active
            // state is read once so that every later branch uses the same answer.
            var screenshots = game.GetAllScreenshotImages().ToList();
            var isMainWindowActive = State.MainWindowActive;

            // The video item starts as "stop" when a video model with a real VideoPath already
            // exists and as "play" otherwise. It may be relabelled again after the new models are
            // set up.
            if (bigBoxSettings.ShowGameMenuPlayVideo && !string.IsNullOrEmpty(videoPath))
            {
                videoMenuItem = new MenuItemViewModel(Strings.LabelPlayVideo,
                    new MethodMenuAction(ToggleVideo), false)
                {
                    Text = ImageVideoViewModel == null || ImageVideoViewModel.VideoPath == DependencyProperty.UnsetValue
                            ? Strings.LabelPlayVideo
                            : Strings.LabelStopVideo
                };
            }
            else
            {
                videoMenuItem = null;
            }

            if (detailsInstance != instance)
                return;

            // Plugins are told about the new selection before media starts. The active-screen test
            // that follows drops the load if a plugin switched screens.
            OnPluginSelectionChanged(filterType, name, platform, game);

            if (detailsInstance != instance)
                return;

            if (App.MainViewModel.NonPopupActiveViewModel != this)
                return;

            var detailImagePath = screenshots.Count > 0 ? screenshots[0] : null;

            // Music at this stage: with no video, or with music given priority, and the main
            // window active, music stops only when list autoplay is off or the game has no music.
            // In every other case it stops and background music resumes, so video audio is not
            // mixed with music.
            if (string.IsNullOrEmpty(videoPath) || bigBoxSettings.PrioritizeMusicOverVideoAudio)
            {
                if (isMainWindowActive)
                {
                    if (!bigBoxSettings.AutoPlayMusicGamesList || string.IsNullOrEmpty(game.GetMusicPath()))
                    {
                        Music.StopAndResumeBackground();
                        OnMusicStopped();
                    }
                }
                else
                    Music.StopAndResumeBackground();
            }
            else
                Music.StopAndResumeBackground();

            if (detailsInstance != instance)
                return;

            // The engine setting is compared with "VLC" as an exact string. For that engine the
            // model is created empty and only set up inside the image callback.
            var useVlc = bigBoxSettings.VideoPlaybackEngine == "VLC";

            // There are three cases. Without background videos, or without a video, the foreground
            // model gets the screenshot, with the video only while the window is active. With
            // background videos and an inactive window, the background gets the screenshot without
            // video. With background videos and an active window, the background gets the
            // screenshot and the video.
            if (!Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).GamesUseBackgroundVideos || string.IsNullOrEmpty(videoPath))
            {
                if (isMainWindowActive)
                {
                    // Non-VLC: the old model is delay-disposed now and the new one is built with
                    // image and video in the loader callback. VLC: disposal and creation both
                    // happen in the callback, and the empty model is assigned, which raises
                    // ImageVideoView and binds its view, before Init gives it the source and the
                    // video path.
                    if (!useVlc)
                    {
                        ChildViewModelBase.DelayDispose(ImageVideoViewModel);
                        ImageLoader.Enqueue(detailImagePath, (source) =>
                            ImageVideoViewModel = new ImageVideoViewModel(source, videoPath, false));
                    }
                    else
                    {
                        ImageLoader.Enqueue(detailImagePath, (source) =>
                        {
                            ChildViewModelBase.DelayDispose(ImageVideoViewModel);

                            var imageVideoModel = new ImageVideoViewModel(false);
                            ImageVideoViewModel = imageVideoModel;
                            imageVideoModel.Init(source, videoPath);
                        });
                    }

                    // The label offers "stop" when a video path exists, because the new model was
                    // given that path.
                    if (videoMenuItem is not null)
                        videoMenuItem.Text = string.IsNullOrEmpty(videoPath) ? Strings.LabelPlayVideo : Strings.LabelStopVideo;
                }
                else if (!useVlc)
                {
                    ChildViewModelBase.DelayDispose(ImageVideoViewModel);
                    ImageLoader.Enqueue(detailImagePath, (source) =>
                        ImageVideoViewModel = new ImageVideoViewModel(source, null, false));
                }
                else
                {
                    ImageLoader.Enqueue(detailImagePath, (source) =>
                    {
                        ChildViewModelBase.DelayDispose(ImageVideoViewModel);

                        var imageVideoModel = new ImageVideoViewModel(false);
                        ImageVideoViewModel = imageVideoModel;
                        imageVideoModel.Init(source, null);
                    });
                }
            }
            else if (!isMainWindowActive)
            {
                // The main window is inactive, so the background shows only the screenshot and
                // gets a null video path.
                if (!useVlc)
                {
                    ChildViewModelBase.DelayDispose(BackgroundViewModel as BackgroundViewModel);
                    ChildViewModelBase.DelayDispose(BackgroundViewModel as ImageVideoViewModel);
                    ImageLoader.Enqueue(detailImagePath, (source) =>
                        BackgroundViewModel = new ImageVideoViewModel(source, null, false));
                }
                else
                {
                    ImageLoader.Enqueue(detailImagePath, (source) =>
                    {
                        ChildViewModelBase.DelayDispose(BackgroundViewModel as BackgroundViewModel);
                        ChildViewModelBase.DelayDispose(BackgroundViewModel as ImageVideoViewModel);

                        var backgroundImageVideoViewModel = new ImageVideoViewModel(false);
                        BackgroundViewModel = backgroundImageVideoViewModel;
                        backgroundImageVideoViewModel.Init(source, null);
                    });
                }
            }
            else
            {
                // The main window is active, so the background model carries the video. Both older
                // background model types are delay-disposed before it replaces them.
                if (!useVlc)
                {
                    ChildViewModelBase.DelayDispose(BackgroundViewModel as BackgroundViewModel);
                    ChildViewModelBase.DelayDispose(BackgroundViewModel as ImageVideoViewModel);
                    ImageLoader.Enqueue(detailImagePath, (source) =>
                        BackgroundViewModel = new ImageVideoViewModel(source, videoPath, false));
                }
                else
                {
                    ImageLoader.Enqueue(detailImagePath, (source) =>
                    {
                        ChildViewModelBase.DelayDispose(BackgroundViewModel as BackgroundViewModel);
                        ChildViewModelBase.DelayDispose(BackgroundViewModel as ImageVideoViewModel);

                        var backgroundImageVideoViewModel = new ImageVideoViewModel(false);
                        BackgroundViewModel = backgroundImageVideoViewModel;
                        backgroundImageVideoViewModel.Init(source, videoPath);
                    });
                }

                if (videoMenuItem is not null)
                    videoMenuItem.Text = string.IsNullOrEmpty(videoPath) ? Strings.LabelPlayVideo : Strings.LabelStopVideo;
            }

            if (detailsInstance != instance)
                return;

            // Picks a random clear logo, so it may change each time details load. A null result
            // shows as unset through the ClearLogo getter.
            ClearLogo = game.GetRandomImageFilePath("Clear Logo");

            if (detailsInstance != instance)
                return;

            // Menu order is the order of the Add calls below. The list goes to
            // menuItemsListViewModel only at the end, so a cancelled run never shows a half-built
            // menu.
            var menuItems = new List<PropertyChangedBase>();

            // "Play" is offered when the game has an application path, uses DOSBox or ScummVM, or
            // has a GOG app id.
            if (bigBoxSettings.ShowGameMenuPlay && (!string.IsNullOrEmpty(game.ApplicationPath) || game.UseDosBox || game.UseScummVm || !string.IsNullOrWhiteSpace(game.GogAppId)))
                menuItems.Add(new MenuItemViewModel(Strings.LabelPlay, new MethodMenuAction(() =>
                    App.MainViewModel.PlayGame(game, null, PauseVideo, RefreshGame, null, null, false)), false));

            if (bigBoxSettings.ShowGameMenuConfigure && !string.IsNullOrEmpty(game.ConfigurationPath))
                menuItems.Add(new MenuItemViewModel(Strings.LabelConfigure, new ConfigureMenuAction(game), false));

            if (bigBoxSettings.ShowGameMenuLaunchWith && !string.IsNullOrWhiteSpace(game?.EmulatorId))
            {
                // "Launch With" lists every emulator that declares the game's platform, compared
                // without case and sorted by title. The game's own emulator id only has to be
                // non-blank.
                var emulators = Root.DataManager.Emulators.Values.Where(emulator => emulator.Platforms.Any(ep => ep.Platform != null && ep.Platform.Equals(game.Platform, StringComparison.OrdinalIgnoreCase))).OrderBy(emulator => emulator.Title).ToList();

                if (emulators.Count > 0)
                    menuItems.Add(new MenuItemViewModel(Strings.LabelLaunchWith, new MethodMenuAction(() =>
                        new SelectEmulatorMenuAction(game, emulators, PauseVideo, RefreshGame).OnEnter()), false));
            }

            var additionalAppFoundOnFileSystem = false;
            var additionalAppFoundInDatabase = false;

            // Trace: the first AdditionalApplication sets additionalAppFoundOnFileSystem to true,
            // and any examined entry whose IsManual is true sets additionalAppFoundInDatabase. The
            // loop stops at the first manual entry. So the "Additional apps" item needs at least
            // one entry, and "Additional documents" needs a manual one.
            if (game.AdditionalApplications.Count > 0)
            {
                foreach (var additionalApplicationBase in game.AdditionalApplications)
                {
                    if (!(additionalApplicationBase is AdditionalApplication app))
                        continue;

                    additionalAppFoundInDatabase = additionalAppFoundInDatabase || app.IsManual();

                    if (additionalAppFoundInDatabase && additionalAppFoundOnFileSystem)
                        break;

                    additionalAppFoundOnFileSystem = true;

                    if (shouldQueuePlugins && additionalAppFoundInDatabase)
                        break;
                }

                if (bigBoxSettings.ShowGameMenuAdditionalApplications && additionalAppFoundOnFileSystem)
                {
                    menuItems.Add(new MenuItemViewModel(Strings.LabelAdditionalAppsVersions, new MethodMenuAction(() =>
                        new SelectAdditionalApplicationMenuAction(game, PauseVideo, RefreshGame).OnEnter()), false));
                }
            }

            if (bigBoxSettings.ShowGameMenuStarRating)
            {
                // Ratings above 0.01 use up to two decimals. Example: 3.5 shows "3.5", 4.0 shows
                // "4", and 0 shows the ValueNone label.
                var ratingStars = game.StarRatingFloat > 0.01 ? game.StarRatingFloat.ToString("0.##", CultureInfo.CurrentCulture) : Strings.ValueNone;
                
                menuItems.Add(new MenuItemViewModel(string.Format(CultureInfo.CurrentCulture, Strings.LabelStarRating, ratingStars), new MethodMenuAction(() =>
                    App.MainViewModel.ShowStarRatingPopup(game, _ => RefreshGame())), false));
            }

            // The item is kept in musicMenuItem so the music callbacks can relabel it. Without
            // music, or with the item turned off, the field is cleared.
            if (bigBoxSettings.ShowGameMenuPlayMusic && !string.IsNullOrEmpty(game.GetMusicPath()))
            {
                musicMenuItem = new MenuItemViewModel(Strings.LabelPlayMusic, new PlayMusicMenuAction(game, OnMusicPlaying, OnMusicStopped, false), false);
                menuItems.Add(musicMenuItem);
            }
            else
                musicMenuItem = null;

            if (videoMenuItem is not null)
                menuItems.Add(videoMenuItem);

            if(bigBoxSettings.ShowGameMenuMameHighScores && game.HasMameHighScoreSupport)
            {
                menuItems.Add(new MenuItemViewModel(Strings.LabelViewCommunityHighScores, new MethodMenuAction(() =>
                    App.MainViewModel.ShowMameHighScoresPopup(game)), false));
            }

            if (bigBoxSettings.ShowGameMenuAchievements)
            {
                // At most one achievements item is added. Steam is used when the game has a Steam
                // app id and both the user name and API key are set; otherwise the
                // RetroAchievements user name and key decide.
                if (game.HasSteamAppId(out _, true) && !string.IsNullOrWhiteSpace(Root.DataManager.Settings.SteamUserName) && !string.IsNullOrWhiteSpace(Root.DataManager.Settings.SteamApiKey))
                    menuItems.Add(new MenuItemViewModel(Strings.LabelViewAchievements, new MethodMenuAction(() =>
                        App.MainViewModel.ShowAchievementsPopup(game)), false));
                else if (!string.IsNullOrWhiteSpace(Root.DataManager.Settings.RetroAchievementsUsername) && !string.IsNullOrWhiteSpace(Root.DataManager.Settings.RetroAchievementsApiKey))
                    menuItems.Add(new MenuItemViewModel(Strings.LabelViewAchievements, new MethodMenuAction(() =>
                        App.MainViewModel.ShowAchievementsPopup(game)), false));
            }

            if (bigBoxSettings.ShowGameMenuViewManual && !string.IsNullOrEmpty(game.GetManualPath()))
            {
                menuItems.Add(new MenuItemViewModel(Strings.LabelViewManual, new ViewManualMenuAction(game, this), false));
            }

            if (bigBoxSettings.ShowGameMenuAdditionalDocuments && additionalAppFoundInDatabase)
            {
                menuItems.Add(new MenuItemViewModel(Strings.LabelAdditionalDocuments, new MethodMenuAction(() =>
                    new SelectAdditionalDocumentMenuAction(game, this).OnEnter()), false));
            }

            if(bigBoxSettings.ShowGameMenuViewRelatedGames)
            {
                menuItems.Add(new MenuItemViewModel(Strings.LabelViewRelatedGames, new MethodMenuAction(() =>
                    App.MainViewModel.ShowRelatedGamesPopup(game)), false));
            }

            if (bigBoxSettings.ShowGameMenuOpenFolder)
            {
                var state = Root.StateManager;
                // Folder, emulator and state-changing items are skipped while the screen is
                // locked, unless the matching Allow…WhileLocked setting permits them.
                if (!state.IsBigBoxLocked || bigBoxSettings.AllowOpeningGameFoldersWhileLocked)
                {
                    // An ApplicationPath containing "://" does not count as a folder. A ScummVM
                    // data folder or a RootFolder can still enable the item.
                    if ((game.UseScummVm && !string.IsNullOrEmpty(game.ScummVmGameDataFolderPath)) ||
                        (!string.IsNullOrEmpty(game.ApplicationPath) && !game.ApplicationPath.Contains("://")) ||
                        !string.IsNullOrEmpty(game.RootFolder))
                    {
                        menuItems.Add(new MenuItemViewModel(Strings.LabelOpenFolder,
                            new OpenFolderMenuAction(game), false));
                    }
                }
            }

            if (bigBoxSettings.ShowGameMenuOpenImagesFolder)
            {
                var state = Root.StateManager;
                if (!state.IsBigBoxLocked || bigBoxSettings.AllowOpeningGameImageFoldersWhileLocked)
                {
                    menuItems.Add(new MenuItemViewModel(Strings.LabelOpenImagesFolder,
                        new OpenImagesFolderMenuAction(game), false));
                }
            }

            if (bigBoxSettings.ShowGameMenuOpenDosBox && game.UseDosBox)
            {
                var state = Root.StateManager;
                if (!state.IsBigBoxLocked || bigBoxSettings.AllowOpeningEmulatorsWhileLocked)
                {
                    menuItems.Add(new MenuItemViewModel(Strings.LabelOpenDosBoxNoEllipsis,
                        new OpenEmulatorMenuAction(game), false));
                }
            }

            if (bigBoxSettings.ShowGameMenuOpenScummVm && game.UseScummVm)
            {
                var state = Root.StateManager;
                if (!state.IsBigBoxLocked || bigBoxSettings.AllowOpeningEmulatorsWhileLocked)
                {
                    menuItems.Add(new MenuItemViewModel(Strings.LabelOpenScummVmNoEllipsis,
                        new OpenEmulatorMenuAction(game), false));
                }
            }

            if (bigBoxSettings.ShowGameMenuOpenEmulator && !string.IsNullOrEmpty(game.EmulatorId) && Root.DataManager.Emulators.ContainsKey(game.EmulatorId))
            {
                var state = Root.StateManager;
                if (!state.IsBigBoxLocked || bigBoxSettings.AllowOpeningEmulatorsWhileLocked)
                {
                    var emulator = Root.DataManager.Emulators[game.EmulatorId];
                    menuItems.Add(new MenuItemViewModel(
                        string.Format(CultureInfo.CurrentCulture, Strings.LabelOpenEmulatorNoEllipsis, emulator.Title), new OpenEmulatorMenuAction(game), false));
                }
            }

            if (bigBoxSettings.ShowRetroArchNetplayOptions && !string.IsNullOrEmpty(game.EmulatorId) && Root.DataManager.Emulators.ContainsKey(game.EmulatorId))
            {
                Emulator retroArchEmulator;

                // Uses the game's own emulator when its title contains "RetroArch", ignoring case.
                // Otherwise it takes the first emulator with that in its title that declares the
                // game's platform. When none is found, neither netplay item is added.
                if (Root.DataManager.Emulators[game.EmulatorId].Title.IndexOf("RetroArch", StringComparison.OrdinalIgnoreCase) >= 0)
                    retroArchEmulator = Root.DataManager.Emulators[game.EmulatorId];
                else
                    retroArchEmulator = Root.DataManager.Emulators.Values.Where(emu => emu?.Title != null && emu.Title.IndexOf("RetroArch", StringComparison.OrdinalIgnoreCase) >= 0).FirstOrDefault(emu => emu.Platforms.Any(plat => plat is not null && !string.IsNullOrEmpty(plat.Platform) && plat.Platform.Equals(game.Platform, StringComparison.OrdinalIgnoreCase)));

                if(retroArchEmulator is not null)
                {
                    menuItems.Add(new MenuItemViewModel(Strings.LabelRetroArchNetplayHost,
                        new RetroArchNetplayMenuAction(retroArchEmulator, game, true), false));
                    menuItems.Add(new MenuItemViewModel(Strings.LabelRetroArchNetplayJoin,
                        new RetroArchNetplayMenuAction(retroArchEmulator, game, false), false));
                }
            }

            if (bigBoxSettings.ShowGameMenuViewImagesFullscreen && game.GetHasImages())
                menuItems.Add(new MenuItemViewModel(Strings.LabelViewImagesFullscreen, new MethodMenuAction(ViewImagesFullscreen), false));

            if (bigBoxSettings.ShowGameMenuViewModelFullscreen)
            {
                // The 3D model item needs a front image path or at least one "Box - Full" image.
                if (!string.IsNullOrWhiteSpace(game.FrontImagePath) || game.GetImageFilePaths("Box - Full", false, false).Any())
                    menuItems.Add(new MenuItemViewModel(Strings.LabelView3dModel, new MethodMenuAction(ViewFlowModelFullscreen), false));
            }

            if (bigBoxSettings.ShowGameMenuViewVideoFullscreen && !string.IsNullOrEmpty(videoPath))
                menuItems.Add(new MenuItemViewModel(Strings.LabelViewVideoFullscreen, new MethodMenuAction(ViewVideoFullscreen), false));

            if (bigBoxSettings.ShowGameMenuFlipBox)
            {
                if(game.ShowBack && !string.IsNullOrEmpty(game.GetActualRandomFrontImage())
                   || !game.ShowBack && !string.IsNullOrEmpty(game.GetActualRandomBackImage()))
                {
                    // The flip action gets a callback that redraws the main image with the current
                    // image type after the game's ShowBack changes.
                    menuItems.Add(new MenuItemViewModel(Strings.LabelFlipBox, new FlipBoxMenuAction(game, () => UpdateImage(GetImageType(), true)), false));
                }
            }

            if (bigBoxSettings.ShowGameMenuFavorite)
            {
                var state = Root.StateManager;
                if (!state.IsBigBoxLocked || bigBoxSettings.AllowFavoritingGamesWhileLocked)
                {
                    favoriteMenuItem = new MenuItemViewModel(game.Favorite ? Strings.LabelUnfavorite : Strings.LabelFavorite, new MethodMenuAction(ToggleFavorite), false);
                    menuItems.Add(favoriteMenuItem);
                }
            }

            if (bigBoxSettings.ShowGameMenuHidden)
            {
                var state = Root.StateManager;
                if (!state.IsBigBoxLocked || bigBoxSettings.AllowHidingGamesWhileLocked)
                {
                    hiddenMenuItem = new MenuItemViewModel(!game.Hide ? Strings.LabelHide : Strings.LabelUnhide, new MethodMenuAction(ToggleHidden), false);
                    menuItems.Add(hiddenMenuItem);
                }
            }

            if (bigBoxSettings.ShowGameMenuBroken)
            {
                var state = Root.StateManager;
                if (!state.IsBigBoxLocked || bigBoxSettings.AllowMarkingGamesAsBrokenWhileLocked)
                {
                    brokenMenuItem = new MenuItemViewModel(game.Broken ? Strings.LabelMarkAsWorking : Strings.LabelMarkAsBroken, new MethodMenuAction(ToggleBroken),false);
                    menuItems.Add(brokenMenuItem);
                }
            }

            if (bigBoxSettings.ShowGameMenuCompleted)
            {
                var state = Root.StateManager;
                if (!state.IsBigBoxLocked || bigBoxSettings.AllowMarkingGamesAsCompletedWhileLocked)
                {
                    completedMenuItem = new MenuItemViewModel(game.Completed ? Strings.LabelMarkAsIncomplete : Strings.LabelMarkAsCompleted, new MethodMenuAction(ToggleCompleted),false);
                    menuItems.Add(completedMenuItem);
                }
            }

            if (!Root.StateManager.IsBigBoxLocked)
                menuItems.Add(new MenuItemViewModel(Strings.LabelAddToPlaylist, new AddToPlaylistMenuAction(game), false));

            // Removal is offered only for the active playlist when it is not auto-populated.
            // OnRemoved takes this very item out of the menu once the game has been removed.
            if (!Root.StateManager.IsBigBoxLocked && !(App.MainViewModel.ActivePlaylist is null) && !App.MainViewModel.ActivePlaylist.AutoPopulate)
            {
                var removeFromPlaylistMenuAction = new RemoveFromPlaylistMenuAction(game, App.MainViewModel.ActivePlaylist);
                var removeMenu = new MenuItemViewModel(Strings.LabelRemoveFromPlaylist, removeFromPlaylistMenuAction, false);
                removeFromPlaylistMenuAction.OnRemoved = () => menuItemsListViewModel.Items.Remove(removeMenu);
                menuItems.Add(removeMenu);
            }

            if (detailsInstance != instance)
                return;

            // A plugin that throws is logged and skipped, so one failing plugin does not lose the
            // rest of the menu.
            foreach (var plugin in Root.GameMenuItemPlugins.Values.Where(p => p.ShowInBigBox))
            {
                try
                {
                    if (!plugin.GetIsValidForGame(game))
                        continue;

                    var pi = new MenuItemViewModel(plugin.Caption, new MethodMenuAction(() => plugin.OnSelected(game)), false);
                    menuItems.Add(pi);
                }
                catch (Exception ex)
                {
                    Root.Logging.PublishIgnoredException(ex);
                }
            }

            foreach (var plugin in Root.GameMultiMenuItemPlugins.Values)
            {
                try
                {
                    // A multi-item plugin may return null to add nothing. Each returned item acts
                    // on a one-element array holding this game.
                    var plugItems = plugin.GetMenuItems(new IGame[] { game });
                    if (plugItems == null)
                        continue;

                    foreach (var i in plugItems)
                    {
                        var pi = new MenuItemViewModel(i.Caption, new MethodMenuAction(() => i.OnSelect(new IGame[] { game })), false);
                        menuItems.Add(pi);
                    }
                }
                catch (Exception ex)
                {
                    Root.Logging.PublishIgnoredException(ex);
                }
            }

            // Lock and unlock is offered only when a PIN is set. Its label follows the lock state
            // at the time the menu was built.
            if (!string.IsNullOrEmpty(bigBoxSettings.LockPin) && bigBoxSettings.ShowGameLockUnlock)
                menuItems.Add(new MenuItemViewModel(Root.StateManager.IsBigBoxLocked ? Strings.LabelUnlock : Strings.LabelLock, new MethodMenuAction(() =>
                {
                    App.MainViewModel.LockUnlock();
                }), false));

            if (detailsInstance != instance)
                return;

            // A new collection replaces the items in one assignment, and the first item is
            // selected. The two explicit notifications make bound views refresh.
            menuItemsListViewModel.Items = new BindableCollection<PropertyChangedBase>(menuItems);
            menuItemsListViewModel.SelectedItem = menuItemsListViewModel.Items.Count > 0 ? menuItemsListViewModel.Items[0] : null;

            menuItemsListViewModel.NotifyOfPropertyChange(() => menuItemsListViewModel.Items);
            menuItemsListViewModel.NotifyOfPropertyChange(() => menuItemsListViewModel.SelectedItem);

            if (detailsInstance != instance)
                return;

            backgroundPath = game.GetActualRandomBackgroundImagePath(out _);

            if (detailsInstance != instance)
                return;

            // The plain background image is used only when background videos are off or the game
            // has no video. Otherwise the background was already set to a video model above.
            if (!Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).GamesUseBackgroundVideos || string.IsNullOrEmpty(videoPath))
                ImageLoader.Enqueue(backgroundPath, source =>
                {
                    ChildViewModelBase.DelayDispose(BackgroundViewModel as BackgroundViewModel);
                    ChildViewModelBase.DelayDispose(BackgroundViewModel as ImageVideoViewModel);
                    BackgroundViewModel = new BackgroundViewModel(source);
                });

            if (detailsInstance != instance)
                return;

            // Final music step, with no video or music given priority, and the main window active.
            // On a list-driven load, music autoplays when list autoplay is on and the game has
            // music; otherwise music stops. On the first load after opening a game directly, the
            // details autoplay settings apply instead.
            if ((string.IsNullOrEmpty(videoPath) || bigBoxSettings.PrioritizeMusicOverVideoAudio) && isMainWindowActive)
            {
                if (!skipMusic)
                {
                    if (bigBoxSettings.AutoPlayMusicGamesList && !string.IsNullOrEmpty(game.GetMusicPath()))
                    {
                        ImageVideoViewModel?.Mute();

                        if (BackgroundViewModel is ImageVideoViewModel imgViewModel)
                            imgViewModel.Mute();

                        new PlayMusicMenuAction(game, OnMusicPlaying, OnMusicStopped, true).ForcePlay();
                    }
                    else
                    {
                        Music.StopAndResumeBackground();
                        OnMusicStopped();
                    }
                }
                else
                {
                    skipMusic = false;

                    // Autoplay also starts when the user's hand-started music belongs to another
                    // game. If it belongs to this game, it is left running and only the label and
                    // stop handler are updated.
                    if (bigBoxSettings.AutoPlayMusicGameDetails && (!Music.IsManuallyPlaying || Music.LastGame != game))
                    {
                        if (!string.IsNullOrEmpty(game.GetMusicPath()))
                        {
                            ImageVideoViewModel?.Mute();

                            if (BackgroundViewModel is ImageVideoViewModel imgViewModel)
                                imgViewModel.Mute();

                            new PlayMusicMenuAction(game, OnMusicPlaying, OnMusicStopped, true).ForcePlay();
                        }
                    }
                    else if (Music.IsManuallyPlaying)
                    {
                        OnMusicPlaying();
                        // A handler is added on every such load so the label resets when that
                        // music stops.
                        Music.OnMusicStopped += (_, __) => OnMusicStopped();
                    }
                }
            }
            else
            {
                Music.StopAndResumeBackground();
            }

            if (detailsInstance != instance)
                return;

            // The one-second sleep blocks the thread running the load. loaded becomes true only if
            // no newer load began during that second. A ShowGameDetails request made during
            // loading is then replayed through the dispatcher at Input priority.
            Thread.Sleep(1000);

            if (detailsInstance != instance)
                return;

            loaded = true;

            if (!gameDetailsDelayed)
                return;

            gameDetailsDelayed = false;
            Threading.InvokeFunc(ShowGameDetails, DispatcherPriority.Input);
        }

        /// <summary>
        /// Flips the favourite flag in a background reload-and-save on the DataManager record, puts
        /// that record into the game view model, and refreshes auto-populated playlists whose
        /// filters use the favourite field. The details badge and menu label change at once, from
        /// the captured value, and cloud data is synced.
        /// </summary>
        private void ToggleFavorite()
        {
            lock (_lock)
            {
                var id = SelectedGameViewModel.Game.Id;
                var setFav = !SelectedGameViewModel.Game.Favorite;
                var gameViewModel = SelectedGameViewModel;
                
                Root.DataManager.BackgroundReloadSave(() =>
                {
                    if (Root.DataManager.Games.TryGetValue(id, out var game))
                    {
                        game.Favorite = setFav;
                        gameViewModel.Game = (Game)game;

                        foreach (var p in Root.DataManager.Playlists.Values.Where(p => p.AutoPopulate && (p.Filters?.Any(f => f.FieldKey == Fields.Favorite.Key) ?? false)))
                            p.UpdateGameCache();
                    }
                });

                // The favourite badge shows only when the theme shows favourites and the game is
                // now a favourite. Example: un-favouriting collapses it.
                GameDetailsViewModel.FavoriteVisibility = !(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowGameFavorite && setFav) ? Visibility.Collapsed : Visibility.Visible;
                favoriteMenuItem.Text = !setFav ? Strings.LabelFavorite : Strings.LabelUnfavorite;

                Root.DataManager.SyncCloudData(false, false);
            }
        }

        /// <summary>
        /// Same pattern for the hidden flag. Only auto-populated playlists that filter on the hide
        /// field are refreshed, and only the menu label changes here.
        /// </summary>
        private void ToggleHidden()
        {
            lock (_lock)
            {
                var id = SelectedGameViewModel.Game.Id;
                var setHide = !SelectedGameViewModel.Game.Hide;
                var gameViewModel = SelectedGameViewModel;
                
                Root.DataManager.BackgroundReloadSave(() =>
                {
                    if (Root.DataManager.Games.TryGetValue(id, out var game))
                    {
                        game.Hide = setHide;
                        gameViewModel.Game = (Game)game;

                        foreach (var p in Root.DataManager.Playlists.Values.Where(p => p.AutoPopulate && (p.Filters?.Any(f => f.FieldKey == Fields.Hide.Key) ?? false)))
                            p.UpdateGameCache();
                    }
                });

                hiddenMenuItem.Text = setHide ? Strings.LabelUnhide : Strings.LabelHide;
            }
        }

        /// <summary>
        /// Same pattern for the broken flag. The broken badge shows only when the theme shows it
        /// and the game is now marked broken.
        /// </summary>
        private void ToggleBroken()
        {
            lock (_lock)
            {
                var id = SelectedGameViewModel.Game.Id;
                var setBroken = !SelectedGameViewModel.Game.Broken;
                var gameViewModel = SelectedGameViewModel;
                
                Root.DataManager.BackgroundReloadSave(() =>
                {
                    if (Root.DataManager.Games.TryGetValue(id, out var game))
                    {
                        game.Broken = setBroken;
                        gameViewModel.Game = (Game)game;

                        foreach (var p in Root.DataManager.Playlists.Values.Where(p => p.AutoPopulate && (p.Filters?.Any(f => f.FieldKey == Fields.Broken.Key) ?? false)))
                            p.UpdateGameCache();
                    }
                });

                GameDetailsViewModel.BrokenVisibility = !(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowGameBroken && setBroken) ? Visibility.Collapsed : Visibility.Visible;

                brokenMenuItem.Text = !setBroken ? Strings.LabelMarkAsBroken : Strings.LabelMarkAsWorking;
            }
        }

        /// <summary>
        /// Same pattern for the completed flag, with the completed badge and label updated at once
        /// and cloud data synced afterwards.
        /// </summary>
        private void ToggleCompleted()
        {
            lock (_lock)
            {
                var id = SelectedGameViewModel.Game.Id;
                var setCompleted = !SelectedGameViewModel.Game.Completed;
                var gameViewModel = SelectedGameViewModel;
                
                Root.DataManager.BackgroundReloadSave(() =>
                {
                    if (Root.DataManager.Games.TryGetValue(id, out var game))
                    {
                        game.Completed = setCompleted;
                        gameViewModel.Game = (Game)game;

                        foreach (var p in Root.DataManager.Playlists.Values.Where(p => p.AutoPopulate && (p.Filters?.Any(f => f.FieldKey == Fields.Complete.Key) ?? false)))
                            p.UpdateGameCache();
                    }
                });

                GameDetailsViewModel.CompletedVisibility = !(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowGameCompleted && setCompleted) ? Visibility.Collapsed : Visibility.Visible;
                completedMenuItem.Text = setCompleted ? Strings.LabelMarkAsIncomplete : Strings.LabelMarkAsCompleted;
                Root.DataManager.SyncCloudData(false, false);
            }
        }

        /// <summary>
        /// Only ForwardBackwardTransitionSelector instances are affected, and only those last
        /// returned by the selector properties. PageDown and Escape pass true; PageUp and Enter
        /// pass false.
        /// </summary>
        protected virtual void SetSelectorDirections(bool forward)
        {
            if (imageTransitionSelector is ForwardBackwardTransitionSelector sel1)
                sel1.Forward = forward;

            if (backgroundTransitionSelector is ForwardBackwardTransitionSelector sel2)
                sel2.Forward = forward;

            if (imageVideoTransitionSelector is ForwardBackwardTransitionSelector sel3)
                sel3.Forward = forward;

            if (detailsTransitionSelector is ForwardBackwardTransitionSelector sel4)
                sel4.Forward = forward;

            if (listTransitionSelector is ForwardBackwardTransitionSelector sel5)
                sel5.Forward = forward;
        }

        /// <summary>
        /// Sets up sounds for the platform and tells the marquee the selected game. It resumes the
        /// foreground video model, or the background one when there is no foreground model, then
        /// resumes the video controls in the view through the dispatcher.
        /// </summary>
        public override void OnActivated()
        {
            App.MainViewModel?.Sound?.InitializeSounds(Platform);
            App.MarqueeViewModel?.SelectGame(SelectedGame);

            (ImageVideoViewModel ?? BackgroundViewModel as ImageVideoViewModel)?.ResumeVideo();

            Threading.Invoke(ResumeVideosAfterActivation, DispatcherPriority.Input);
        }

        /// <summary>
        /// Advances to the next image type and stores it where the current type came from. Platform
        /// screens store it on the playlist or platform, other screens in the global settings.
        /// Example: a playlist without its own type, with the global type "Boxes", gets the next
        /// type stored on the playlist while the global setting stays unchanged.
        /// </summary>
        public void OnSwitchImageType()
        {
            FlowImageManager.EmptyWorkerQueues();
            ThumbnailManager.EmptyWorkerQueues();

            var settings = Root.DataManager.GetGlobalBigBoxSettings();

            if (FilterType == FilterType.Platform && PlatformTitle != null)
            {
                var playlist = platform as Playlist;

                var imageType = playlist is not null
                    ? !string.IsNullOrEmpty(playlist.ImageType) ? playlist.ImageType : settings.GameImageType
                    : Root.DataManager.Platforms.TryGetValue(PlatformTitle, out var p) && !string.IsNullOrEmpty(p.ImageType)
                        ? p.ImageType
                        : settings.GameImageType;

                var nextImageType = App.GetNextImageType(imageType);

                Root.DataManager.BackgroundReloadSave(() =>
                {
                    if (playlist is null)
                    {
                        if (Root.DataManager.Platforms.TryGetValue(PlatformTitle, out var platformToUpdate))
                            platformToUpdate.ImageType = nextImageType;

                        return;
                    }

                    if (Root.DataManager.Playlists.TryGetValue(playlist.PlaylistId, out var playlistToUpdate))
                        playlistToUpdate.ImageType = nextImageType;
                });

                RefreshGameImages(nextImageType);
            }
            else
            {
                var nextImageType = App.GetNextImageType(settings.GameImageType);

                Root.DataManager.BackgroundReloadSave(() =>
                    Root.DataManager.GetGlobalBigBoxSettings().GameImageType = nextImageType);

                RefreshGameImages(nextImageType);
            }
        }

        /// <summary>
        /// Same resolution as OnSwitchImageType without advancing: the playlist's or platform's own
        /// type when set, else the global GameImageType. Non-platform screens always use the global
        /// type.
        /// </summary>
        protected string GetImageType()
        {
            if (FilterType == FilterType.Platform && PlatformTitle != null)
            {
                return platform is Playlist playlist
                    ? !string.IsNullOrEmpty(playlist.ImageType) ? playlist.ImageType : Root.DataManager.GetGlobalBigBoxSettings().GameImageType
                    : Root.DataManager.Platforms.TryGetValue(PlatformTitle, out var p) && !string.IsNullOrEmpty(p.ImageType)
                        ? p.ImageType
                        : Root.DataManager.GetGlobalBigBoxSettings().GameImageType;
            }
            return Root.DataManager.GetGlobalBigBoxSettings().GameImageType;
        }

        /// <summary>
        /// Cancels any pending or running details load by clearing the shared token.
        /// </summary>
        public void StopTimer()
        {
            detailsInstance = Guid.Empty;
        }

        /// <summary>
        /// Runs once, and only for explicit disposal. The order is videos first, then view models
        /// and lists, then views, image sources, View, garbage collection and the counter, with
        /// each step logged.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed) return;

            if (disposing)
            {
                // disposed is set first, so the property setters delay-dispose late models and the
                // debounce thread exits instead of loading details.
                this.disposed = true;
                base.Dispose(true);

                Root.Logging.PublishInfo("Beginning GamesViewModelBase dispose process...");

                Root.Logging.PublishInfo("Disposing videos...");
                // Passing true delay-disposes every video control found in the view, not only the
                // two recorded views.
                DisposeVideo(true);

                Root.Logging.PublishInfo("Disposing background view model...");
                (BackgroundViewModel as BackgroundViewModel)?.Dispose();

                Root.Logging.PublishInfo("Disposing background image view model...");
                (BackgroundViewModel as ImageVideoViewModel)?.Dispose();
                backgroundViewModel = null;

                Root.Logging.PublishInfo("Disposing image video view model...");
                imageVideoViewModel?.Dispose();
                imageVideoViewModel = null;

                Root.Logging.PublishInfo("Disposing image view model...");
                imageViewModel?.Dispose();
                imageViewModel = null;

                Root.Logging.PublishInfo("Disposing games list view model...");
                gamesListViewModel?.Dispose();
                gamesListViewModel = null;

                Root.Logging.PublishInfo("Disposing list view model...");
                listViewModel?.Dispose();
                listViewModel = null;

                Root.Logging.PublishInfo("Disposing menu items list view model...");
                menuItemsListViewModel?.Dispose();
                menuItemsListViewModel = null;

                Root.Logging.PublishInfo("Disposing game details view model...");
                GameDetailsViewModel?.Dispose();
                gameDetailsViewModel = null;

                Root.Logging.PublishInfo("Disposing image video view...");
                imageVideoView?.Dispose();
                imageVideoView = null;

                Root.Logging.PublishInfo("Disposing background video view...");
                backgroundVideoView?.Dispose();
                backgroundVideoView = null;

                Root.Logging.PublishInfo("Nulling out image video view...");
                imageVideoView = null;

                Root.Logging.PublishInfo("Nulling out background video view...");
                backgroundVideoView = null;

                Root.Logging.PublishInfo("Nulling out all image sources...");
                // Image sources are cleared through the dispatcher at Input priority, after the
                // views above were released.
                Threading.Invoke(ClearImageSources, DispatcherPriority.Input);

                Root.Logging.PublishInfo("Nulling out view...");
                View = null;

                Root.Logging.PublishInfo("Processing garbage collection...");
                GarbageCollection.Process();

                Root.Logging.PublishInfo("Reducing nondisposed count...");
                NondisposedCount--;

                Root.Logging.PublishInfo("GamesViewModelBase dispose process completed successfully.");
            }
        }

        /// <summary>
        /// After attaching, PreviousPage is read from MainViewModel. The theme's
        /// TransitionPresenters are scanned: a presenter showing video with StretchVideo set turns
        /// on fullScreenVideo, which later ImageVideoView instances copy.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            PreviousPage = App.MainViewModel.PreviousViewModelTitle;
            var content = ((System.Windows.Controls.UserControl)View)?.Content as FrameworkElement;
            if (content is null)
                return;
            foreach (var vid in FindVisualChildren<TransitionPresenter>(content))
            {
                if (vid.IsContentVideo && vid.StretchVideo)
                    fullScreenVideo = true;
            }
        }

        /// <summary>
        /// Starts a details load under a new token and clears loaded. A positive delay debounces:
        /// the deadline moves with each call, and a single thread waits until it passes, then loads
        /// on that same thread. A delay of 0 ends navigation and queues LoadDetails at once.
        /// </summary>
        protected void LoadSelectedGameDetails(int millisecondsDelay)
        {
            loaded = false;

            var instance = Guid.NewGuid();
            detailsInstance = instance;

            if (millisecondsDelay > 0)
            {
                detailsLoadTime = DateTime.Now.AddMilliseconds(millisecondsDelay);
                pendingDetailsInstance = instance;

                if (!detailThreadStarted)
                {
                    detailThreadStarted = true;

                    new Thread(() =>
                    {
                        if (disposed)
                            return;

                        // The loop re-reads detailsLoadTime after each sleep. Example: a 300 ms
                        // request at time 0 and another at 200 ms move the deadline to 500, so the
                        // thread wakes at 300, sees 200 ms left, and sleeps again.
                        for (var now = DateTime.Now; now < detailsLoadTime; now = DateTime.Now)
                        {
                            if (disposed)
                                return;

                            Thread.Sleep(detailsLoadTime - now);
                        }

                        detailThreadStarted = false;

                        // The load runs only if no later call, immediate load or cancellation
                        // replaced the token during the wait.
                        if (!disposed && pendingDetailsInstance == detailsInstance)
                        {
                            NavigationInProgress = false;
                            LoadDetails(pendingDetailsInstance);
                        }
                    }).Start();
                }

                return;
            }

            NavigationInProgress = false;
            Threading.Queue(() => LoadDetails(instance));
        }

        /// <summary>
        /// Mirrors the test OnEscape uses to return from details to the list, rather than leaving
        /// the screen.
        /// </summary>
        internal bool CanReturnToGamesList()
        {
            return ListViewModel == menuItemsListViewModel && !DirectToGame;
        }

        public void ReloadDetails(int msDelay = 0)
        {
            LoadSelectedGameDetails(msDelay);
        }

        /// <summary>
        /// Cancels loading and releases the details, background and foreground models.
        /// backgroundViewModel is cleared directly, without a notification, while
        /// ImageVideoViewModel goes through its setter and raises ImageVideoView.
        /// </summary>
        public virtual void UnloadDetails()
        {
            loaded = false;
            detailsInstance = Guid.Empty;
            ChildViewModelBase.DelayDispose(GameDetailsViewModel);

            GameDetailsViewModel = null;
            videoPath = null;

            ChildViewModelBase.DelayDispose(BackgroundViewModel as BackgroundViewModel);
            ChildViewModelBase.DelayDispose(BackgroundViewModel as ImageVideoViewModel);
            backgroundViewModel = null;

            ChildViewModelBase.DelayDispose(ImageVideoViewModel);
            ImageVideoViewModel = null;
        }

        /// <summary>
        /// Called when the image queued by ImagePath arrives. For "Boxes" images that are not
        /// fallbacks, and when Use3dModelImageView is on or there are no settings, the view model
        /// is built from SelectedGame instead of from the loaded image.
        /// </summary>
        private void OnImageLoaded(ImageSource item, bool isFallback)
        {
            ChildViewModelBase.DelayDispose(imageViewModel);

            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();

            imageViewModel = !isFallback && GetImageType() == "Boxes" && (settings?.Use3dModelImageView ?? true)
                ? new ImageViewModel(SelectedGame)
                : new ImageViewModel(item);

            NotifyOfPropertyChange(() => ImageView);
        }

        /// <summary>
        /// Resumes only the two VideoControl types. FlowVideo controls are left as they are.
        /// </summary>
        private void ResumeVideoControls()
        {
            if (View is not System.Windows.Controls.UserControl uc)
                return;

            foreach(var video in FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(uc))
            {
                video.ResumeVideo();
            }

            foreach(var video in FindVisualChildren<BigBox.Controls.VideoControl>(uc))
            {
                video.ResumeVideo();
            }
        }

        /// <summary>
        /// Resumes every video control type, including FlowVideo, found in the attached view.
        /// </summary>
        private void ResumeAllVideos()
        {
            if (View is not System.Windows.Controls.UserControl uc)
                return;

            foreach(var video in FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(uc))
            {
                video.ResumeVideo();
            }

            foreach(var video in FindVisualChildren<BigBox.Controls.VideoControl>(uc))
            {
                video.ResumeVideo();
            }

            foreach (var flowVideo in FindVisualChildren<FlowVideo>(uc))
            {
                flowVideo.ResumePlay();
            }
        }

        private void PauseAllVideos()
        {
            if (View is not System.Windows.Controls.UserControl uc)
                return;

            foreach (var video in FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(uc))
            {
                video.PauseVideo();
            }

            foreach (var video in FindVisualChildren<BigBox.Controls.VideoControl>(uc))
            {
                video.PauseVideo();
            }

            foreach (var flowVideo in FindVisualChildren<FlowVideo>(uc))
            {
                flowVideo.StopPlay();
            }
        }

        /// <summary>
        /// ResumeFlowVideos and ResumeBackgroundFlowVideos have the same body; both resume every
        /// FlowVideo in the view.
        /// </summary>
        private void ResumeFlowVideos()
        {
            if (View is not System.Windows.Controls.UserControl uc)
                return;

            foreach (var flowVideo in FindVisualChildren<FlowVideo>(uc))
            {
                flowVideo.ResumePlay();
            }
        }

        /// <summary>
        /// Stops every FlowVideo with UpdatePlay(false, false, false), where PauseAllVideos uses
        /// StopPlay instead.
        /// </summary>
        private void StopFlowVideos()
        {
            if (View is not System.Windows.Controls.UserControl uc)
                return;

            foreach (var flowVideo in FindVisualChildren<FlowVideo>(uc))
            {
                flowVideo.UpdatePlay(false, false, false);
            }
        }

        private void ResumeBackgroundFlowVideos()
        {
            if (View is not System.Windows.Controls.UserControl uc)
                return;

            foreach (var flowVideo in FindVisualChildren<FlowVideo>(uc))
            {
                flowVideo.ResumePlay();
            }
        }

        private void StopBackgroundFlowVideos()
        {
            if (View is not System.Windows.Controls.UserControl uc)
                return;

            foreach (var flowVideo in FindVisualChildren<FlowVideo>(uc))
            {
                flowVideo.UpdatePlay(false, false, false);
            }
        }

        /// <summary>
        /// Video controls resume straight away, while FlowVideo controls resume only after a
        /// 1.5-second wait.
        /// </summary>
        private void ResumeVideosAfterActivation()
        {
            if (!(View is System.Windows.Controls.UserControl uc))
                return;

            foreach(var video in FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(uc))
            {
                video.ResumeVideo();
            }

            foreach(var video in FindVisualChildren<BigBox.Controls.VideoControl>(uc))
            {
                video.ResumeVideo();
            }

            // The wait runs in work queued by Threading.PriorityQueue, and the FlowVideo resumes
            // are then invoked through the dispatcher at Input priority.
            Threading.PriorityQueue(() =>
            {
                Thread.Sleep(1500);
                Threading.Invoke(() =>
                {
                    foreach (var flowVideo in FindVisualChildren<FlowVideo>(uc))
                    {
                        flowVideo.ResumePlay();
                    }
                }, DispatcherPriority.Input);
            });
        }

        /// <summary>
        /// Skips the video control types, which DisposeVideo already handed to timed disposal. It
        /// clears the Source of each Image and disposes any other disposable element in the view's
        /// visual tree.
        /// </summary>
        private void ClearImageSources()
        {
            if (!(View is FrameworkElement fe)) return;

            foreach (var child in GetAllVisualChildren(fe))
            {
                switch (child)
                {
                    case Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl _:
                    case Unbroken.ValtaLor.Windows.Controls.VideoControl _:
                    case FlowVideo _:
                        continue;
                    case System.Windows.Controls.Image img:
                        img.Source = null;
                        break;
                    case IDisposable disposable:
                        disposable.Dispose();
                        break;
                }
            }
        }
    }
}
