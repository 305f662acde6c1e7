/*
 * Runs a BigBox games screen: a FlowControl found in the attached view shows the games, and a jump
 * index of MenuItemViewModel entries can be opened over it. Init fills the flow control through
 * AddGamesAndSort, so games only appear once AttachView has located that control. Directional,
 * page, enter and escape input either move the index selection or move the wheel, and each new
 * SelectedGame calls LoadSelectedGameDetails. LoadDetails then sets the active game, marquee,
 * details view model, video, background and music in steps that recheck the detailsInstance they
 * were given. ShowGameDetails and LoadDetails share the loaded and gameDetailsDelayed flags, so a
 * details request made while loading runs once loading ends.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Threading;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Audio;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using System.Windows.Controls;
using Unbroken.ValtaLor.Plugins;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels;

public class WallGamesViewModel : GamesViewModelBase
{
    /// <summary>
    /// Flow control found by name in the attached view. It is null until AttachView finds it and
    /// again after Dispose; AddGamesAndSort returns early while it is null, and the move handlers
    /// then skip the wheel step.
    /// </summary>
    FlowControl _FlowControl;
    /// <summary>
    /// Upper bound in milliseconds for slide animations, read once from the global settings in
    /// AttachView.
    /// </summary>
    int _wheelMinimumSpeed;

    /// <summary>
    /// Time of the last accepted press per direction. Each drives an 80 ms repeat filter outside
    /// attract mode and, for the arrow directions, the length of the next slide. Arrow stamps
    /// change only when the press moved something, while the page stamps are set before the move is
    /// tried.
    /// </summary>
    DateTime _timeLastLeft;
    DateTime _timeLastRight;
    DateTime _timeLastPageUp;
    DateTime _timeLastPageDown;
    DateTime _timeLastUp;
    DateTime _timeLastDown;

    /// <summary>
    /// Each read builds a new WallCoverFactory rather than returning a shared one.
    /// </summary>
    public CoverFactoryBase CoverFactory => new WallCoverFactory();

    /// <summary>
    /// Jump entries built once by MainViewModel.CreateIndex. Besides letters, the code looks for
    /// the entries '★', '#', '🔎' and '☷' by their text.
    /// </summary>
    private BindableCollection<PropertyChangedBase> _Index;
    public BindableCollection<PropertyChangedBase> Index
    {
        get { return _Index; }
        private set { _Index = value; }
    }

    bool _IndexActive;
    /// <summary>
    /// Turning the index on first moves SelectedIndex to the entry for the selected game, so the
    /// list opens where the wheel is; turning it off only hides it. A repeated value returns at the
    /// top without touching visibility.
    /// </summary>
    public override bool IndexActive
    {
        get { return _IndexActive; }
        set
        {
            if (_IndexActive == value) return;
            if (value)
            {
                var game = SelectedGame;
                if (game != null)
                {
                    PropertyChangedBase matchingIndex = null;

                    // With favorites sorted first, a favorite game sits in the '★' block, so that
                    // entry is chosen instead of its letter.
                    if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst
                        && game.Favorite)
                    {
                        matchingIndex = Index
                            .FirstOrDefault(i => (i as MenuItemViewModel)?.Text == "★");
                    }
                    else
                    {
                        // Otherwise the uppercased first character of the sort title is matched,
                        // e.g. 'zelda' gives 'Z'. When no entry has that text, such as a title
                        // starting with '1' and no '1' entry, the '#' entry is used. If neither
                        // exists the index selection is left unchanged.
                        matchingIndex = Index.FirstOrDefault(i => (i as MenuItemViewModel)?.Text == game.SortTitleOrTitle.Substring(0, 1).ToUpper()) ??
                            Index.FirstOrDefault(i => (i as MenuItemViewModel)?.Text == "#");
                    }

                    if (matchingIndex != null)
                    {

                        // The flag is raised around the notification so that any
                        // Index_SelectionChanged call made while it runs returns at once, instead
                        // of jumping the flow control to that letter.
                        _settingSelectedIndex = true;
                        _SelectedIndex = matchingIndex;
                        NotifyOfPropertyChange(() => SelectedIndex);
                        _settingSelectedIndex = false;
                    }
                }
            }
            IndexVisibility = value ? Visibility.Visible : Visibility.Collapsed;
            _IndexActive = value;
        }
    }

    Visibility _IndexVisibility;
    public Visibility IndexVisibility
    {
        get { return _IndexVisibility; }
        set
        {
            if (_IndexVisibility == value) return;
            _IndexVisibility = value;
            NotifyOfPropertyChange(() => IndexVisibility);
        }
    }

    Game _SelectedGame;
    /// <summary>
    /// There is no equality check: every assignment, even of the same game, sets
    /// NavigationInProgress and calls LoadSelectedGameDetails with 850. The move handlers therefore
    /// compare against the current game before assigning.
    /// </summary>
    public override Game SelectedGame
    {
        get
        {
            return _SelectedGame;
        }
        set
        {
            _SelectedGame = value;
            NavigationInProgress = true;
            LoadSelectedGameDetails(850);
            NotifyOfPropertyChange(() => SelectedGame);
        }
    }

    PropertyChangedBase _SelectedIndex;
    /// <summary>
    /// The getter falls back to the first entry when nothing was chosen yet and stores it, so
    /// NavigateLeft and NavigateRight start from the first entry. It returns null before Index is
    /// built or while Index is empty.
    /// </summary>
    public PropertyChangedBase SelectedIndex
    {
        get
        {
            if (Index == null) return null;
            if (_SelectedIndex == null && Index.Count > 0)
            {
                _SelectedIndex = Index[0];
                return _SelectedIndex;
            }
            return _SelectedIndex;
        }
        set
        {
            if (_SelectedIndex == value)
                return;
            _SelectedIndex = value;
            NotifyOfPropertyChange(() => SelectedIndex);
        }
    }

    public WallGamesViewModel(FilterType filterType, Platform platform)
        : base(filterType, platform)
    {
        gamesListViewModel = new TextListViewModel();
        // CreateIndex writes the initial index visibility straight into the backing field through
        // the out parameter, so no change notification is raised for it here.
        Index = MainViewModel.CreateIndex((text, action) => new MenuItemViewModel(text, action, false), out _IndexVisibility, true);
    }

    /// <summary>
    /// Once the flow control is known, later attaches stop after the base call, so its event
    /// handlers and the index handler are not added again. The wheel speed is read on the same
    /// attach that does the wiring.
    /// </summary>
    public override void AttachView(object view, object context = null)
    {
        base.AttachView(view, context);

        if (_FlowControl != null) return;

        _wheelMinimumSpeed = Root.DataManager.GetGlobalBigBoxSettings().WheelMinimumSpeed;

        if (view is DependencyObject)
        {
            // Both controls are looked up by name in the logical tree, so the view must name them
            // 'FlowControl' and 'Index'. An element that is missing or of another type is simply
            // not wired.
            var node = LogicalTreeHelper.FindLogicalNode(view as DependencyObject, "FlowControl");
            var flow = node as FlowControl;
            if (flow != null)
            {
                _FlowControl = flow;
                _FlowControl.MouseClick += FlowControl_MouseClick;
                _FlowControl.IndexUpdatedFromMouse += FlowControl_IndexUpdatedFromMouse;
            }

            var logicalNode = LogicalTreeHelper.FindLogicalNode(view as DependencyObject, "Index");
            var index = logicalNode as ListBox;
            if (index != null)
                index.SelectionChanged += Index_SelectionChanged;
        }
    }

    bool disposed = false;
    /// <summary>
    /// Runs its work once and only for explicit disposal. The flow control is disposed inside
    /// Threading.Invoke and the field cleared, so later code that checks _FlowControl for null no
    /// longer reaches it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!disposed && disposing)
        {
            disposed = true;

            Threading.Invoke(() =>
            {
                _FlowControl?.Dispose();
            });
            _FlowControl = null;

            base.Dispose(true);

            GarbageCollection.Process();
        }
    }

    protected override GameViewModelBase GetNewGameViewModel(Game game)
    {
        return null;
    }

    /// <summary>
    /// Moves the index selection one entry forward and reports whether it moved. force carries the
    /// held flag: a tap on the last entry wraps to the first, while held input stops there and
    /// returns false. For example, with 28 entries and entry 27 selected, a tap selects entry 0 and
    /// a hold returns false. Setting IndexActive first also syncs a closed index to the selected
    /// game.
    /// </summary>
    bool NavigateRight(bool force)
    {
        IndexActive = true;

        int index = Index.IndexOf(SelectedIndex);
        if (index >= Index.Count - 1)
        {
            if (!force)
            {
                SelectedIndex = Index[0];
                return true;
            }
            return false;
        }
        SelectedIndex = Index[index + 1];
        return true;
    }

    /// <summary>
    /// Mirror of NavigateRight: from entry 0 a tap wraps to the last entry and a hold returns
    /// false. An entry missing from Index gives IndexOf -1, which is handled like the first entry.
    /// </summary>
    bool NavigateLeft(bool force)
    {
        IndexActive = true;

        int index = Index.IndexOf(SelectedIndex);
        if (index <= 0)
        {
            if (!force)
            {
                SelectedIndex = Index[Index.Count - 1];
                return true;
            }
            return false;
        }
        SelectedIndex = Index[index - 1];
        return true;
    }

    /// <summary>
    /// Loads the games for a filter type and name. It depends on AttachView having found the flow
    /// control, because AddGamesAndSort loads nothing otherwise, yet loaded is still set to true.
    /// </summary>
    public override void Init(FilterType newFilterType, string newName, string searchQuery, Playlist filters)
    {
        var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

        PlatformTitle = newFilterType == FilterType.Platform ? newName : null;
        SearchQuery = searchQuery;
        Filters = filters;

        // newName is uppercased here, so this overload needs a non-null name whenever the theme
        // shows list titles.
        FilterTitle = settings.ShowGamesListTitle ? newName.ToUpper(CultureInfo.CurrentCulture) : null;

        filterType = newFilterType;
        name = newName;

        AddGamesAndSort(searchQuery, filters);

        loaded = true;

        NotifyOfPropertyChange(() => FilterTitle);
        // Clearing NavigationInProgress after loading undoes the flag that the SelectedGame setter
        // raised for each game chosen during AddGamesAndSort.
        NavigationInProgress = false;
    }

    /// <summary>
    /// Same steps as the other Init, but for a platform object. filterType is forced to Platform
    /// and the nested name is used for the title, so AddGamesAndSort takes its platform branch with
    /// plat.
    /// </summary>
    public override void Init(Platform plat, string searchQuery, Playlist filters)
    {
        var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

        PlatformTitle = plat.Name;
        SearchQuery = searchQuery;
        Filters = filters;

        FilterTitle = settings.ShowGamesListTitle ? plat.NestedName.ToUpper(CultureInfo.CurrentCulture) : null;

        filterType = FilterType.Platform;
        platform = plat;

        AddGamesAndSort(searchQuery, filters);

        loaded = true;

        NotifyOfPropertyChange(() => FilterTitle);
        NavigationInProgress = false;
    }

    /// <summary>
    /// Each step rechecks detailsInstance against the instance this call was started with. A newer
    /// selection, or OnEnter and OnEscape clearing the field, makes this pass stop between steps
    /// rather than overwrite newer state. It also gives up whenever this view model is not the
    /// active non-popup one.
    /// </summary>
    protected override void LoadDetails(Guid instance)
    {
        if (detailsInstance != instance) return;

        var game = _SelectedGame;
        if (game == null) return;

        if (App.MainViewModel.NonPopupActiveViewModel != this) return;

        Culture.ApplySavedCulture(null);

        if (detailsInstance == instance)
            ActiveGame = game;

        if (detailsInstance == instance)
            App.MarqueeViewModel?.SelectGame(game);

        if (detailsInstance == instance)
        {
            DelayDispose(this.GameDetailsViewModel);
            this.GameDetailsViewModel = new GameDetailsViewModel(game, filterType);
        }

        if (detailsInstance == instance)
            OnPluginSelectionChanged(filterType, name, platform, game);

        if (detailsInstance != instance) return;

        videoPath = game.GetVideoPath(false);

        if (detailsInstance == instance)
        {
            var screenshot = game.GetAllScreenshotImages().ToList();

            // The window state is read once, so the music and video choices below use the same
            // value for the whole pass.
            bool isMainWindowActive = State.MainWindowActive;

            if (detailsInstance == instance)
            {
                if (App.MainViewModel.NonPopupActiveViewModel != this) return;

                string screenshotPath = screenshot.Count > 0 ? screenshot[0] : null;

                if (detailsInstance == instance)
                {
                    var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

                    // && binds tighter than ||, so music stops when the game has a video whose
                    // audio takes priority, or whenever the main window is inactive. For example,
                    // a video present, music not prioritized and an active window gives a stop.
                    // Otherwise music stops only when games-list auto-play is off or the game has
                    // no music.
                    if (!string.IsNullOrEmpty(videoPath) && !settings.PrioritizeMusicOverVideoAudio || !isMainWindowActive)
                    {
                        Music.StopAndResumeBackground();
                    }
                    else
                    {
                        if (!settings.AutoPlayMusicGamesList
                            || string.IsNullOrEmpty(game.GetMusicPath()))
                        {
                            Music.StopAndResumeBackground();
                            OnMusicStopped();
                        }
                    }

                    if (detailsInstance == instance)
                    {
                        // When the theme plays background videos and a video exists, the video
                        // goes into BackgroundViewModel; the else branch puts it into
                        // ImageVideoViewModel instead. In both branches an inactive main window
                        // shows only the screenshot, and screenshotPath is null when the game has
                        // no screenshots.
                        if (Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).GamesUseBackgroundVideos && !string.IsNullOrEmpty(videoPath))
                        {
                            if (isMainWindowActive)
                            {
                                // For engines other than VLC, the old backgrounds are released
                                // before the image is queued and the video is passed to the
                                // constructor. For VLC, the release, the creation and Init all
                                // wait for the image callback.
                                if (settings.VideoPlaybackEngine != "VLC")
                                {
                                    DelayDispose(BackgroundViewModel as BackgroundViewModel);
                                    DelayDispose(BackgroundViewModel as ImageVideoViewModel);
                                    ImageLoader.Enqueue(screenshotPath,
                                        (i) => { BackgroundViewModel = new ImageVideoViewModel(i, videoPath, false); });
                                }
                                else
                                {
                                    ImageLoader.Enqueue(screenshotPath,
                                    (i) =>
                                    {
                                        DelayDispose(BackgroundViewModel as BackgroundViewModel);
                                        DelayDispose(BackgroundViewModel as ImageVideoViewModel);
                                        BackgroundViewModel = new ImageVideoViewModel(false);
                                        ((ImageVideoViewModel)BackgroundViewModel).Init(i, videoPath);
                                    });
                                }
                            }
                            else if (settings.VideoPlaybackEngine == "VLC") // Not active Main Window but VLC
                            {
                                // A VLC view model is still created while the window is inactive,
                                // but Init gets a null video path, so only the screenshot shows.
                                ImageLoader.Enqueue(screenshotPath,
                                    (i) =>
                                    {
                                        DelayDispose(BackgroundViewModel as BackgroundViewModel);
                                        DelayDispose(BackgroundViewModel as ImageVideoViewModel);
                                        BackgroundViewModel = new ImageVideoViewModel(false);
                                        ((ImageVideoViewModel)BackgroundViewModel).Init(i, null);
                                    });
                            }
                            else
                            {
                                DelayDispose(BackgroundViewModel as BackgroundViewModel);
                                DelayDispose(BackgroundViewModel as ImageVideoViewModel);
                                ImageLoader.Enqueue(screenshotPath,
                                    (i) => { BackgroundViewModel = new ImageVideoViewModel(i, null, false); });
                            }
                        }
                        else
                        {
                            if (!isMainWindowActive)
                            {
                                if (settings.VideoPlaybackEngine != "VLC")
                                {
                                    DelayDispose(ImageVideoViewModel);
                                    ImageLoader.Enqueue(screenshotPath,
                                        (i) =>
                                        {
                                            ImageVideoViewModel = new ImageVideoViewModel(i, null, false);
                                        });
                                }
                                else
                                {
                                    ImageLoader.Enqueue(screenshotPath,
                                    (i) =>
                                    {
                                        DelayDispose(ImageVideoViewModel);
                                        ImageVideoViewModel = new ImageVideoViewModel(false);
                                        ImageVideoViewModel.Init(i, null);
                                    });
                                }
                            }
                            else if (settings.VideoPlaybackEngine == "VLC")
                            {
                                ImageLoader.Enqueue(screenshotPath,
                                    (i) =>
                                    {
                                        DelayDispose(ImageVideoViewModel);
                                        ImageVideoViewModel = new ImageVideoViewModel(false);
                                        ImageVideoViewModel.Init(i, videoPath);
                                    });
                            }
                            else
                            {
                                DelayDispose(ImageVideoViewModel);
                                ImageLoader.Enqueue(screenshotPath,
                                    (i) =>
                                    {
                                        ImageVideoViewModel = new ImageVideoViewModel(i, videoPath, false);
                                    });
                            }
                        }

                        if (detailsInstance == instance)
                        {
                            // backgroundPath is fetched in every case, but it is loaded into
                            // BackgroundViewModel only under the opposite condition of the
                            // background-video branch above. The static image and the video
                            // background therefore cover complementary cases.
                            backgroundPath = game.GetActualRandomBackgroundImagePath(out var _);
                            if (detailsInstance == instance)
                            {
                                if (!Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).GamesUseBackgroundVideos || string.IsNullOrEmpty(videoPath))
                                {
                                    ImageLoader.Enqueue(backgroundPath,
                                        (i) =>
                                        {
                                            DelayDispose(BackgroundViewModel as BackgroundViewModel);
                                            DelayDispose(BackgroundViewModel as ImageVideoViewModel);
                                            BackgroundViewModel = new BackgroundViewModel(i);
                                        });
                                }

                                if (detailsInstance == instance)
                                {
                                    ClearLogo = game.GetRandomImageFilePath("Clear Logo");

                                    if (detailsInstance == instance)
                                    {
                                        // Second music stage: music may play only when there is no
                                        // video or music has priority over video audio, and only
                                        // with the main window active. In every other case it is
                                        // stopped.
                                        if (string.IsNullOrEmpty(videoPath) || settings.PrioritizeMusicOverVideoAudio)
                                        {
                                            if (isMainWindowActive)
                                            {
                                                // On the normal path the games-list auto-play
                                                // setting decides. Any playing video is muted before
                                                // the game's music is forced on, with OnMusicPlaying
                                                // and OnMusicStopped passed as callbacks.
                                                if (!skipMusic)
                                                {
                                                    if (settings.AutoPlayMusicGamesList
                                                        && !string.IsNullOrEmpty(game.GetMusicPath()))
                                                    {
                                                        ImageVideoViewModel?.Mute();
                                                        (BackgroundViewModel as ImageVideoViewModel)?.Mute();
                                                        new PlayMusicMenuAction(game,
                                                            () => OnMusicPlaying(),
                                                            () => OnMusicStopped(), true).ForcePlay();
                                                    }
                                                    else
                                                    {
                                                        Music.StopAndResumeBackground();
                                                        OnMusicStopped();
                                                    }
                                                }
                                                else
                                                {
                                                    // skipMusic is consumed once: it is cleared here,
                                                    // and the details-screen auto-play setting decides
                                                    // instead of the games-list one.
                                                    skipMusic = false;
                                                    if (settings.AutoPlayMusicGameDetails)
                                                    {
                                                        // Music restarts unless this game's music is already
                                                        // playing manually. With auto-play off, manual
                                                        // playback that is still running only updates the
                                                        // playing state and hooks OnMusicStopped to its end.
                                                        if (!Music.IsManuallyPlaying || Music.LastGame != game)
                                                        {
                                                            ImageVideoViewModel?.Mute();
                                                            (BackgroundViewModel as ImageVideoViewModel)?.Mute();
                                                            new PlayMusicMenuAction(game,
                                                                () => OnMusicPlaying(),
                                                                () => OnMusicStopped(), true).ForcePlay();
                                                        }
                                                    }
                                                    else if (Music.IsManuallyPlaying)
                                                    {
                                                        OnMusicPlaying();
                                                        Music.OnMusicStopped += (a, b) => OnMusicStopped();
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

                                        if (detailsInstance == instance)
                                        {
                                            // Waits one second on the calling thread before
                                            // marking the list loaded. It then runs, through
                                            // Threading.InvokeFunc, any ShowGameDetails request
                                            // that arrived while loading.
                                            Thread.Sleep(1000);

                                            loaded = true;

                                            if (gameDetailsDelayed)
                                            {
                                                gameDetailsDelayed = false;
                                                Threading.InvokeFunc(ShowGameDetails);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Outside attract mode, a Down press within 80 ms of the last accepted one is dropped. With
    /// the index open, Down moves to the next entry like Right; otherwise the flow control moves
    /// and the selection follows it.
    /// </summary>
    public override bool OnDown(bool held, bool onlyDownPressed)
    {
        if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
        {
            if ((DateTime.Now - _timeLastDown).TotalMilliseconds < 80)
                return false;
        }

        if (IndexActive)
            return NavigateRight(held);

        SetSelectorDirections(false);

        if (_FlowControl != null)
        {
            // Animation length is the time since the last press in this direction, capped at the
            // wheel minimum speed. For example,
            // presses 120 ms apart give a 120 ms slide, so fast input scrolls faster.
            _FlowControl.AnimationDuration = TimeSpan.FromMilliseconds(Math.Min((DateTime.Now - _timeLastDown).TotalMilliseconds, _wheelMinimumSpeed));
            // A null result from the flow control counts as no move. Returning false then leaves
            // _timeLastDown unchanged and tells callers that nothing moved.
            var next = _FlowControl.MoveDown(held) ?? SelectedGame;
            if (next == SelectedGame)
                return false;
            NavigationDirection = new Point(0, -1);
            SelectedGame = next;
        }

        _timeLastDown = DateTime.Now;

        return true;
    }

    /// <summary>
    /// Keeps SelectedGame in step with a selection the mouse changed on the flow control.
    /// </summary>
    void FlowControl_IndexUpdatedFromMouse(object sender, EventArgs e)
    {
        SelectedGame = _FlowControl.SelectedGame;
    }

    /// <summary>
    /// A click is handled as Enter, and the select sound plays only when Enter reports that it
    /// acted.
    /// </summary>
    void FlowControl_MouseClick(object sender, EventArgs e)
    {
        if (OnEnter())
            App.MainViewModel?.Sound?.PlaySelect();
    }

    /// <summary>
    /// With the index open, Enter on the search or filter entry closes the index and opens that
    /// popup. Any other entry just closes it, since Index_SelectionChanged has already moved the
    /// wheel to that entry.
    /// </summary>
    public override bool OnEnter()
    {
        if (IndexActive)
        {
            if (SelectedIndex is MenuItemViewModel mivm)
            {
                if (mivm.Text == "🔎")
                {
                    IndexActive = false;
                    App.MainViewModel.ShowSearchPopup();
                    return true;
                }
                else if (mivm.Text == "☷")
                {
                    IndexActive = false;
                    App.MainViewModel.ShowFilterPopup(Filters);
                    return true;
                }
            }

            IndexActive = false;
            return true;
        }

        var game = _SelectedGame;
        if (game == null)
            return false;

        // Clearing detailsInstance makes any LoadDetails pass still running stop at its next
        // check, before music and video are stopped.
        detailsInstance = Guid.Empty;

        Music.StopAndResumeBackground();
        OnMusicStopped();
        PauseVideo();

        // When the theme skips the details screen, Enter launches the game at once through Play.
        if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().SkipGameDetailsScreen)
        {
            Play();
            return true;
        }

        App.MainViewModel.ShowGame(game, filterType, platform);
        return true;
    }

    /// <summary>
    /// Escape first closes an open index. Otherwise it leaves the list, and with no selected game
    /// it reports that it did nothing.
    /// </summary>
    public override bool OnEscape(bool held)
    {
        if (IndexActive)
        {
            IndexActive = false;
            return true;
        }

        if (SelectedGame == null)
            return false;

        bool shouldBackToSystem = App.MainViewModel.GetNavigationManager().PreviousModelIsSystemMenu;
        bool requireHoldToBackToSystem = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings()?.RequireHoldToBackToSystem ?? false;
        // isHolding is true for a press that is not held when the previous screen is the system
        // menu and the theme requires a hold. Such a press returns false before anything is
        // cleared or stopped.
        bool isHolding = shouldBackToSystem && !held && requireHoldToBackToSystem;

        if (isHolding) return false;

        // Pending detail loads, flow video loading and the thumbnail and image worker queues are
        // dropped before the last game is saved and music and video are stopped.
        detailsInstance = Guid.Empty;

        FlowVideo.ClearLoadingQueue();
        ThumbnailManager.EmptyWorkerQueues();
        FlowImageManager.EmptyWorkerQueues();

        SaveLastGame();

        detailsInstance = Guid.Empty;

        SetSelectorDirections(true);

        Music.StopAndResumeBackground();
        OnMusicStopped();
        DisposeVideo(true);

        // A held return to the system menu shows it again; otherwise this goes back.
        if (shouldBackToSystem && requireHoldToBackToSystem)
        {
            App.MainViewModel.ShowSystem(false);
            return true;
        }

        App.MainViewModel.Back();

        return true;
    }

    /// <summary>
    /// Same flow as OnDown for Left: the 80 ms filter outside attract mode, NavigateLeft when the
    /// index is open, and _timeLastLeft updated only after a real move.
    /// </summary>
    public override bool OnLeft(bool held, bool onlyLeftPressed)
    {
        if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
        {
            if ((DateTime.Now - _timeLastLeft).TotalMilliseconds < 80)
                return false;
        }

        if (IndexActive)
            return NavigateLeft(held);

        SetSelectorDirections(false);
        if (_FlowControl != null)
        {
            // The slide lasts the time since the last Left press, capped at _wheelMinimumSpeed.
            // For example, presses 400 ms apart with a 250 ms cap give a 250 ms slide.
            _FlowControl.AnimationDuration = TimeSpan.FromMilliseconds(Math.Min((DateTime.Now - _timeLastLeft).TotalMilliseconds, _wheelMinimumSpeed));
            var next = _FlowControl.MoveLeft(held) ?? SelectedGame;
            if (next == SelectedGame)
                return false;
            NavigationDirection = new Point(-1, 0);
            SelectedGame = next;
        }

        _timeLastLeft = DateTime.Now;

        return true;
    }

    /// <summary>
    /// Plays the move sound only when OnRight actually moved. In attract mode PlayMoveInAttractMode
    /// decides, for held input PlayMoveWhileInputHeld decides, and a plain press always plays it.
    /// Theme settings are used when present, else the global ones.
    /// </summary>
    public override void OnMoveNext(bool held)
    {
        if (!OnRight(held, false))
            return;

        var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ??
                       Root.DataManager.GetGlobalBigBoxSettings();

        if (Root.StateManager.IsBigBoxInAttractMode)
        {
            if (settings?.PlayMoveInAttractMode == true)
                App.MainViewModel.Sound.PlayMove(false);
        }
        else if (held)
        {
            if (settings?.PlayMoveWhileInputHeld == true)
                App.MainViewModel.Sound.PlayMove(false);
        }
        else
            App.MainViewModel.Sound.PlayMove(false);
    }

    /// <summary>
    /// Same sound rules as OnMoveNext, checked in the other order, after a successful OnLeft.
    /// </summary>
    public override void OnMovePrevious(bool held)
    {
        if (!OnLeft(held, false))
            return;

        var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ??
                       Root.DataManager.GetGlobalBigBoxSettings();

        if (!Root.StateManager.IsBigBoxInAttractMode)
        {
            if (!held)
                App.MainViewModel.Sound.PlayMove(false);
            else if (settings?.PlayMoveWhileInputHeld == true)
                App.MainViewModel.Sound.PlayMove(false);
        }
        else
        {
            if (settings?.PlayMoveInAttractMode == true)
                App.MainViewModel.Sound.PlayMove(false);
        }
    }

    /// <summary>
    /// Unlike the arrow handlers, this one writes its stamp before the move, so a page press that
    /// changes nothing still restarts the 80 ms filter. There is no index handling here.
    /// </summary>
    public override bool OnPageDown()
    {
        if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
        {
            if ((DateTime.Now - _timeLastPageDown).TotalMilliseconds < 80)
                return false;
        }

        _timeLastPageDown = DateTime.Now;

        SetSelectorDirections(false);

        if (_FlowControl != null)
        {
            _FlowControl.AnimationDuration = TimeSpan.FromMilliseconds((DateTime.Now - _timeLastPageDown).TotalMilliseconds);
            var game = _FlowControl.PageDown() ?? SelectedGame;
            if (game == SelectedGame)
                return false;
            SelectedGame = game;
        }

        return true;
    }

    /// <summary>
    /// Mirror of OnPageDown, using PageUp and _timeLastPageUp.
    /// </summary>
    public override bool OnPageUp()
    {
        if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
        {
            if ((DateTime.Now - _timeLastPageUp).TotalMilliseconds < 80)
                return false;
        }

        _timeLastPageUp = DateTime.Now;

        SetSelectorDirections(true);

        if (_FlowControl != null)
        {
            _FlowControl.AnimationDuration = TimeSpan.FromMilliseconds((DateTime.Now - _timeLastPageUp).TotalMilliseconds);
            var game = _FlowControl.PageUp() ?? SelectedGame;
            if (game == SelectedGame)
                return false;
            SelectedGame = game;
        }

        return true;
    }

    /// <summary>
    /// Right follows the OnLeft pattern: NavigateRight moves the index forward, and MoveRight moves
    /// the wheel.
    /// </summary>
    public override bool OnRight(bool held, bool onlyRightPressed)
    {
        if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
        {
            if ((DateTime.Now - _timeLastRight).TotalMilliseconds < 80)
                return false;
        }

        if (IndexActive)
            return NavigateRight(held);

        SetSelectorDirections(false);

        if (_FlowControl != null)
        {
            _FlowControl.AnimationDuration = TimeSpan.FromMilliseconds(Math.Min((DateTime.Now - _timeLastRight).TotalMilliseconds, _wheelMinimumSpeed));
            var next = _FlowControl.MoveRight(held) ?? SelectedGame;
            if (next == SelectedGame)
                return false;
            NavigationDirection = new Point(1, 0);
            SelectedGame = next;
        }

        _timeLastRight = DateTime.Now;

        return true;
    }

    bool _settingSelectedIndex;
    /// <summary>
    /// Turns a choice in the index list into a wheel jump. It ignores changes made while
    /// IndexActive syncs the index to the current game and scrolls the chosen item into view. Then,
    /// inside Threading.Invoke, it works out which flow control index to select.
    /// </summary>
    void Index_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_settingSelectedIndex)
            return;

        if (sender is ListBox lb)
            lb.ScrollIntoView(lb.SelectedItem);

        if (SelectedIndex is MenuItemViewModel mivm)
        {
            int index = 0;

            Threading.Invoke(() =>
            {
                // '★' jumps to item 0, where favorites sit when they are sorted first. The search
                // and filter entries return without moving the wheel.
                if (mivm.Text == "★")
                {
                    index = 0;
                }
                else if (mivm.Text == "🔎")
                {
                    return;
                }
                else if (mivm.Text == "☷")
                {
                    return;
                }
                else
                {
                    var items = _FlowControl?.Items;
                    if (items != null)
                    {
                        // A letter picks the first item key whose game's sort title compares at or
                        // after it, ignoring case in the current culture. For 'M', 'mario'
                        // qualifies and 'Lara' does not. With favorites first, favorites are
                        // skipped so the jump lands in the alphabetical part. If nothing
                        // qualifies, FirstOrDefault gives 0, the first item. The result follows
                        // the order of items.Keys.
                        if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst)
                        {
                            index = items.Keys
                                .Where(li => !items[li].Game.Favorite
                                            && string.Compare(items[li].Game.SortTitleOrTitle, mivm.Text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                                .FirstOrDefault();
                        }
                        else
                        {
                            index = items.Keys
                                .Where(li => string.Compare(items[li].Game.SortTitleOrTitle, mivm.Text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                                .FirstOrDefault();
                        }
                    }
                }

                // A game is assigned only when it differs from the current one, so reselecting it
                // does not start another details load.
                var item = _FlowControl?.SelectIndex(index);
                if (item != null)
                {
                    if (item.Game != _SelectedGame)
                        SelectedGame = item.Game;
                }
            });
        }
    }

    /// <summary>
    /// With the index closed, Up moves the wheel up; with it open, Up selects the previous entry
    /// like Left.
    /// </summary>
    public override bool OnUp(bool held, bool onlyUpPressed)
    {
        if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
        {
            if ((DateTime.Now - _timeLastUp).TotalMilliseconds < 80)
                return false;
        }

        if (!IndexActive)
        {
            SetSelectorDirections(false);
            if (_FlowControl != null)
            {
                _FlowControl.AnimationDuration = TimeSpan.FromMilliseconds(Math.Min((DateTime.Now - _timeLastUp).TotalMilliseconds, _wheelMinimumSpeed));
                var next = _FlowControl.MoveUp(held) ?? SelectedGame;
                if (next == SelectedGame)
                    return false;
                NavigationDirection = new Point(0, 1);
                SelectedGame = next;
            }

            _timeLastUp = DateTime.Now;

            return true;
        }

        return NavigateLeft(held);
    }

    /// <summary>
    /// Launches the selected game through MainViewModel.PlayGame, passing PauseVideo and
    /// RefreshGame as callbacks. Nothing happens when no game is selected.
    /// </summary>
    public override void Play()
    {
        var game = _SelectedGame;
        if (game == null) return;

        App.MainViewModel.PlayGame(game, null, PauseVideo, RefreshGame);
    }

    /// <summary>
    /// Builds the game list from one of three sources and fills the flow control with it. Nothing
    /// loads while _FlowControl is null.
    /// </summary>
    void AddGamesAndSort(string searchQuery, Playlist filters)
    {
        if (_FlowControl == null) return;

        var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
        List<Game> games;

        if (filterType == FilterType.Platform)
        {

            // A playlist supplies its own games, filtered by the theme's hidden, broken and
            // missing-media settings, and the search query and filters are applied afterward.
            // Ordering keeps the playlist's order except that favorites move to the front:
            // OrderByDescending is stable, so [A fav, B, C fav] becomes [A, C, B].
            if (platform is Playlist pl)
            {
                games = pl.GetGames(
                            true,
                            settings.ShowHiddenGames,
                            settings.ShowBrokenGames,
                            settings.HideGamesMissingVideos,
                            settings.HideGamesMissingBoxFrontImage,
                            settings.HideGamesMissingScreenshotImage,
                            settings.HideGamesMissingClearLogoImage,
                            settings.HideGamesMissingBackgroundImage
                            ).Where(game =>
                            {
                                if (string.IsNullOrEmpty(searchQuery))
                                    return true;
                                return DataManager.SearchValueFound(searchQuery, game, !Root.DataManager.Settings.UseOldSearchSyntax);
                            }).ToList();

                if (filters != null)
                    games = filters.AutoFilter(games).ToList();

                games = settings.ShowFavoritedGamesFirst ? games.OrderByDescending(game => game.Favorite).ToList() :
                                                      games;
            }
            else
            {
                // A plain platform takes every game whose Platform equals its name, ignoring case.
                // It drops hidden, broken and missing-media games as the settings say, then sorts
                // by sort title, favorites first when enabled.
                games = Root.DataManager.Games.Values.Cast<Game>().Where(game =>
                {
                    if (string.IsNullOrEmpty(searchQuery) == false)
                    {
                        if (DataManager.SearchValueFound(searchQuery, game, !Root.DataManager.Settings.UseOldSearchSyntax) == false)
                            return false;
                    }
                    if (!String.Equals(game.Platform, platform?.Name, StringComparison.OrdinalIgnoreCase))
                        return false;
                    if (game.Hide && !settings.ShowHiddenGames)
                        return false;
                    if (game.Broken && !settings.ShowBrokenGames)
                        return false;
                    if (settings.HideGamesMissingVideos && game.MissingVideo)
                        return false;
                    if (settings.HideGamesMissingClearLogoImage && game.MissingClearLogoImage)
                        return false;
                    if (settings.HideGamesMissingScreenshotImage && game.MissingScreenshotImage)
                        return false;
                    if (settings.HideGamesMissingBackgroundImage && game.MissingBackgroundImage)
                        return false;
                    if (settings.HideGamesMissingBoxFrontImage && game.MissingBoxFrontImage)
                        return false;
                    return true;
                }).ToList();

                if (filters != null)
                    games = filters.AutoFilter(games).ToList();

                games = settings.ShowFavoritedGamesFirst ? games.OrderByDescending(game => game.Favorite)
                                                                 .ThenBy(game => game.SortTitleOrTitle).ToList() :
                                                      games.OrderBy(game => game.SortTitleOrTitle).ToList();
            }
        }
        else
        {
            // Other filter types take their games from GetGames and get the same title sort.
            games = GetGames(filterType, name, searchQuery, filters).ToList();
            games = settings.ShowFavoritedGamesFirst ? games.OrderByDescending(game => game.Favorite)
                                                                .ThenBy(game => game.SortTitleOrTitle).ToList() :
                                                     games.OrderBy(game => game.SortTitleOrTitle).ToList();
        }

        // Each item is added with its position and the total count, and SelectedGame is set to the
        // first game as it is added. With no games the lambda stops there. Otherwise the
        // platform's last game is selected if it is still in the list, else the first. Every
        // SelectedGame assignment also starts a details load through the setter.
        Threading.Invoke(() =>
        {
            int index = 0;
            int count = games.Count;

            foreach (var game in games)
            {
                if (index == 0)
                    SelectedGame = game;

                _FlowControl.Add(index, game, count);
                index++;
            }

            if (count == 0)
                return;

            var lastGame = !string.IsNullOrEmpty(platform?.LastGameId) ? games.FirstOrDefault(g => platform.LastGameId == g?.Id) : null;
            if (lastGame == null)
            {
                SelectedGame = games[0];
                _FlowControl.SelectIndex(0);
            }
            else
            {
                SelectedGame = lastGame;
                _FlowControl.SelectIndex(games.IndexOf(lastGame));
            }
        });

        // This runs even when the list is empty.
        LoadSelectedGameDetails(0);
    }

    /// <summary>
    /// Resumes playback in the view: controls of both VideoControl types are resumed, and FlowVideo
    /// controls only when their PlayVideo flag is set. Nothing happens unless the view is a
    /// UserControl.
    /// </summary>
    public override void RefreshGame()
    {
        Threading.Invoke(
                 () =>
                 {
                     if (View is UserControl view == false)
                         return;

                     var vids = ChildViewModelBase.FindVisualChildren<Windows.Controls.VideoControl>(view);

                     foreach (var vid in vids)
                     {
                         vid.ResumeVideo();
                     }

                     var childVids = ChildViewModelBase.FindVisualChildren<Windows.BigBox.Controls.VideoControl>(view);

                     foreach (var childVid in childVids)
                     {
                         childVid.ResumeVideo();
                     }

                     var flowVids = ChildViewModelBase.FindVisualChildren<FlowVideo>(view);

                     foreach (var flowVid in flowVids)
                     {
                         if (flowVid.PlayVideo)
                             flowVid.UpdatePlay(true, true, false);
                     }
                 });
    }

    /// <summary>
    /// Before the list has loaded, the request is parked in gameDetailsDelayed and true is
    /// returned; LoadDetails later clears the flag and calls this again. While a request is parked,
    /// further calls return false. Once the list is loaded, this stops music, pauses video and
    /// opens the details screen for the selected game.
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

            if (_SelectedGame == null)
                return false;

            Music.StopAndResumeBackground();
            OnMusicStopped();
            PauseVideo();

            App.MainViewModel.ShowGame(_SelectedGame, filterType, platform);
            return true;
        }
        return false;
    }
}
