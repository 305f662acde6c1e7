/*
 * Keeps a stack of child view models for a full-screen front end. The top entry is the visible
 * view, and navigation pushes, pops, swaps or clears entries. The show, load, swap and back paths
 * all go through ShowViewModel or repeat its steps: pick the current theme, resume the new view's
 * video and marquee selection, raise the ActiveViewModel change, report theme and view telemetry,
 * log the stack and restart background music. Outgoing views have their video paused or disposed.
 * They are disposed later, either through DelayDispose or on a queued delegate after a sleep.
 * Input calls go to the top view, and its plugins get the first chance to handle them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.BigBox
{
    /// <summary>
    /// Within this class, PropertyChanged is raised only for ActiveViewModel, from ShowViewModel
    /// and from the main path of Back.
    /// </summary>
    public class NavigationManager : INotifyPropertyChanged
    {
        /// <summary>
        /// False until the first ShowViewModel call has pushed a view. Until then the
        /// ActiveViewModel getter returns null on an empty stack instead of creating a system menu,
        /// so every input handler returns false.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Enumerating this LIFO stack runs from top to bottom. That is why Skip(1) finds the entry
        /// under the visible view and Reverse() lists the path bottom-up. Only the ActiveViewModel
        /// getter and ShowInitialView take its lock.
        /// </summary>
        private readonly ConcurrentStack<ChildViewModelBase> m_Stack = new ConcurrentStack<ChildViewModelBase>();
        public ChildViewModelBase ActiveViewModel
        {
            get
            {
                ChildViewModelBase result;
                // The lock makes the empty check and the push of a fresh SystemViewModel one step
                // for all code that also locks the stack, so two such readers cannot each push
                // their own system menu.
                lock (m_Stack)
                {
                    if (!m_Stack.TryPeek(out ChildViewModelBase childViewModelBase))
                    {
                        if (initialized)
                        {
                            // After startup, an emptied stack falls back to a new system menu. It
                            // is pushed so that later reads return the same instance. Popping the
                            // only remaining view in Back leads here.
                            SystemViewModel systemViewModel = new SystemViewModel(App.MainViewModel);
                            m_Stack.Push(systemViewModel);
                            // The "Main Menu" list change is sent only when the advanced setting
                            // is on, and only when the menu is created here, not on later reads
                            // that find it already on the stack.
                            if (Root.DataManager.Settings.LedBlinkyUseAdvanced)
                            {
                                LedBlinky.ListChange("Main Menu");
                            }
                            result = systemViewModel;
                        }
                        else
                        {
                            result = null;
                        }
                    }
                    else
                    {
                        result = childViewModelBase;
                    }
                }
                return result;
            }
        }
        public bool PreviousModelIsSystemMenu
        {
            get
            {
                // While a text games view shows a game's details and was not entered straight to
                // the game, the previous step is that view's own games list, not the entry below
                // it, so the answer is false.
                if (ActiveViewModel is TextGamesViewModel textGamesViewModel && textGamesViewModel.IsInGameDetails && !textGamesViewModel.DirectToGame)
                {
                    return false;
                }
                // Skip(1) yields the entry under the top. The type check above already read
                // ActiveViewModel, so once initialized an empty stack has gained a system menu by
                // this point.
                ChildViewModelBase childViewModelBase = m_Stack.Skip(1).FirstOrDefault();
                if (childViewModelBase != null)
                {
                    return childViewModelBase is SystemViewModel;
                }
                // With a single entry, popping it empties the stack and the getter then yields a
                // new system menu, so a lone non-system view reports true. A lone system menu
                // reports false, because backing out of it opens the theme's default view instead.
                return !(ActiveViewModel is SystemViewModel);
            }
        }
        public string PreviousModelString
        {
            get
            {
                if (ActiveViewModel is TextGamesViewModel textGamesViewModel && textGamesViewModel.IsInGameDetails && !textGamesViewModel.DirectToGame)
                {
                    return Strings.LabelGamesList;
                }
                // The label follows the type of the entry under the top. The checks run in order,
                // so a TextGamesViewModel gets its page title before the general games-list label
                // applies, and any unlisted type yields an empty string.
                ChildViewModelBase childViewModelBase = m_Stack.Skip(1).FirstOrDefault();
                if (childViewModelBase != null)
                {
                    if (childViewModelBase is SystemViewModel)
                    {
                        return Strings.LabelSystemMenu;
                    }
                    if (!(childViewModelBase is OptionsViewModel))
                    {
                        if (childViewModelBase is FiltersViewModelBase filtersViewModelBase)
                        {
                            return filtersViewModelBase.TitleProperCase;
                        }
                        if (childViewModelBase is TextGamesViewModel textGamesViewModel2)
                        {
                            return textGamesViewModel2.PageTitle;
                        }
                        if (childViewModelBase is DiscoveryPageViewModel)
                        {
                            return Strings.LabelGameDiscoveryCenter;
                        }
                        if (!(childViewModelBase is GamesViewModelBase))
                        {
                            return string.Empty;
                        }
                        return Strings.LabelGamesList;
                    }
                    return Strings.LabelOptions;
                }
                // A lone system menu: backing out of it builds the theme's DefaultView in Back, so
                // the label names that view.
                if (ActiveViewModel is SystemViewModel)
                {
                    string defaultView = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().DefaultView;
                    if (defaultView != null)
                    {
                        // Dispatches on length first, then on one distinguishing character, before
                        // the full string compare. For example "Regions" has length 7 and 'e' at
                        // index 1, while "Ratings" has 'a' there. A null or unmatched value falls
                        // through to the platforms label, which matches the default branch in
                        // Back.
                        switch (defaultView.Length)
                        {
                            case 6:
                                switch (defaultView[0])
                                {
                                    case 'G':
                                        if (defaultView == "Genres")
                                        {
                                            return Strings.LabelGenresNoColon;
                                        }
                                        break;
                                    case 'S':
                                        if (defaultView == "Series")
                                        {
                                            return Strings.LabelSeriesNoColon;
                                        }
                                        break;
                                }
                                break;
                            case 7:
                                switch (defaultView[1])
                                {
                                    case 'a':
                                        if (defaultView == "Ratings")
                                        {
                                            return Strings.LabelRatings;
                                        }
                                        break;
                                    case 'o':
                                        if (defaultView == "Sources")
                                        {
                                            return Strings.LabelSources;
                                        }
                                        break;
                                    case 'e':
                                        if (defaultView == "Regions")
                                        {
                                            return Strings.LabelRegions;
                                        }
                                        break;
                                }
                                break;
                            case 8:
                                if (defaultView == "Statuses")
                                {
                                    return Strings.LabelStatuses;
                                }
                                break;
                            case 9:
                                switch (defaultView[3])
                                {
                                    case ' ':
                                        if (defaultView == "All Games")
                                        {
                                            return Strings.LabelGamesList;
                                        }
                                        break;
                                    case 'y':
                                        if (defaultView == "Playlists")
                                        {
                                            return Strings.LabelPlaylists;
                                        }
                                        break;
                                    case 't':
                                        if (defaultView == "Platforms")
                                        {
                                            return Strings.LabelPlatforms;
                                        }
                                        break;
                                    case 'c':
                                        if (defaultView == "Discovery")
                                        {
                                            return Strings.LabelGameDiscoveryCenter;
                                        }
                                        break;
                                }
                                break;
                            case 10:
                                switch (defaultView[1])
                                {
                                    case 'e':
                                        if (defaultView == "Developers")
                                        {
                                            return Strings.LabelDevelopers;
                                        }
                                        break;
                                    case 'u':
                                        if (defaultView == "Publishers")
                                        {
                                            return Strings.LabelPublishers;
                                        }
                                        break;
                                    case 'l':
                                        if (defaultView == "Play Modes")
                                        {
                                            return Strings.LabelPlayModes;
                                        }
                                        break;
                                }
                                break;
                            case 19:
                                if (defaultView == "Platform Categories")
                                {
                                    return Strings.LabelCategories;
                                }
                                break;
                        }
                    }
                    return Strings.LabelPlatforms;
                }
                // A lone non-system view: popping it leaves an empty stack that the getter fills
                // with a new system menu, hence this label.
                return Strings.LabelSystemMenu;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Picks the theme in this order of precedence: a non-blank override, then for games views
        /// a non-blank platform theme, then the global theme. For example, with no override and a
        /// games view whose platform theme is blank, the global theme is used. Unlike the telemetry
        /// theme in Back and ShowViewModel, the platform theme here does not depend on the view's
        /// FilterType.
        /// </summary>
        private static void UpdateCurrentTheme(object model)
        {
            if (model is GamesViewModelBase gamesModel)
            {
                Root.CurrentBigBoxTheme = (string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride) ? (string.IsNullOrWhiteSpace(gamesModel.Platform?.BigBoxTheme) ? Root.DataManager.GetGlobalBigBoxSettings().Theme : gamesModel.Platform.BigBoxTheme) : Root.BigBoxThemeOverride);
            }
            else
            {
                Root.CurrentBigBoxTheme = (string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride) ? Root.DataManager.GetGlobalBigBoxSettings().Theme : Root.BigBoxThemeOverride);
            }
        }
        /// <summary>
        /// Pops the top view and brings the one beneath into focus, returning false when the move
        /// is refused. When the popped view was the system menu and nothing remains, the theme's
        /// DefaultView is built and shown instead. When the stack was already empty on entry, the
        /// active view is shown through ShowViewModel.
        /// </summary>
        public bool Back()
        {
            if (m_Stack.TryPeek(out ChildViewModelBase childViewModelBase))
            {
                // A filters view that has not loaded or has no selected filter refuses to go back,
                // and so does a games view with no selected game. In both cases the stack is left
                // untouched.
                if (childViewModelBase is FiltersViewModelBase filtersViewModelBase && (!filtersViewModelBase.IsLoaded || filtersViewModelBase.SelectedFilter == null))
                {
                    Root.Logging?.PublishWarning("Navigation Manager going back returning false");
                    return false;
                }
                if (childViewModelBase is GamesViewModelBase gamesViewModelBase && gamesViewModelBase.SelectedGame == null)
                {
                    Root.Logging?.PublishWarning("Navigation Manager going back returning false");
                    return false;
                }
            }
            Root.Logging?.PublishInfo("Navigation Manager going back");
            ChildViewModelBase childViewModelBase2 = null;
            if (m_Stack.TryPop(out childViewModelBase))
            {
                // If popping a non-system view would empty the stack and the global setting
                // requires a held back press, the view is pushed back and false is returned. A
                // null settings object counts as not requiring it.
                if (!(childViewModelBase is SystemViewModel) && !m_Stack.Any() && (Root.DataManager.GetGlobalBigBoxSettings()?.RequireHoldToBackToSystem ?? false))
                {
                    m_Stack.Push(childViewModelBase);
                    Root.Logging?.PublishWarning("Navigation Manager going back returning false, requires hold back to system");
                    return false;
                }
                // Filters views only pause their video, while games views dispose theirs, before
                // the view as a whole is handed to DelayDispose.
                if (childViewModelBase is FiltersViewModelBase filtersViewModelBase2)
                {
                    filtersViewModelBase2.PauseVideo();
                }
                else if (childViewModelBase is GamesViewModelBase gamesViewModelBase2)
                {
                    gamesViewModelBase2.DisposeVideo(true);
                }
                ChildViewModelBase.DelayDispose(childViewModelBase);
                // Leaving the system menu with nothing below it starts the default view named in
                // the theme settings. Each branch builds or fetches that view, populates filter
                // lists with the same arguments and sends a list-change name; two of those names
                // drop the space ("PlatformCategories", "PlayModes").
                if (childViewModelBase is SystemViewModel && !m_Stack.Any())
                {
                    ChildViewModelBase defaultViewModel;
                    string viewTelemetry;
                    switch (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().DefaultView)
                    {
                        case "Platform Categories":
                            defaultViewModel = App.MainViewModel.GetPlatformCategoriesView();
                            LedBlinky.ListChange("PlatformCategories");
                            viewTelemetry = "Platform Categories";
                            break;
                        case "Series":
                            TextFiltersViewModel seriesViewModel = new TextFiltersViewModel(FilterType.Series);
                            seriesViewModel.Populate(true, false, false);
                            defaultViewModel = seriesViewModel;
                            LedBlinky.ListChange("Series");
                            viewTelemetry = "Series";
                            break;
                        case "Genres":
                            TextFiltersViewModel genresViewModel = new TextFiltersViewModel(FilterType.Genre);
                            genresViewModel.Populate(true, false, false);
                            defaultViewModel = genresViewModel;
                            LedBlinky.ListChange("Genres");
                            viewTelemetry = "Genres";
                            break;
                        case "Sources":
                            TextFiltersViewModel sourcesViewModel = new TextFiltersViewModel(FilterType.Source);
                            sourcesViewModel.Populate(true, false, false);
                            defaultViewModel = sourcesViewModel;
                            LedBlinky.ListChange("Sources");
                            viewTelemetry = "Sources";
                            break;
                        case "Regions":
                            TextFiltersViewModel regionsViewModel = new TextFiltersViewModel(FilterType.Region);
                            regionsViewModel.Populate(true, false, false);
                            defaultViewModel = regionsViewModel;
                            LedBlinky.ListChange("Regions");
                            viewTelemetry = "Regions";
                            break;
                        case "Ratings":
                            TextFiltersViewModel ratingsViewModel = new TextFiltersViewModel(FilterType.Rating);
                            ratingsViewModel.Populate(true, false, false);
                            defaultViewModel = ratingsViewModel;
                            LedBlinky.ListChange("Ratings");
                            viewTelemetry = "Ratings";
                            break;
                        case "Statuses":
                            TextFiltersViewModel statusesViewModel = new TextFiltersViewModel(FilterType.Status);
                            statusesViewModel.Populate(true, false, false);
                            defaultViewModel = statusesViewModel;
                            LedBlinky.ListChange("Statuses");
                            viewTelemetry = "Statuses";
                            break;
                        // Discovery passes null telemetry on to ShowViewModel.
                        case "Discovery":
                            defaultViewModel = new DiscoveryPageViewModel();
                            LedBlinky.ListChange("Discovery");
                            viewTelemetry = null;
                            break;
                        // The All Games view is returned at once but initialized on a queued
                        // delegate after a 250 ms sleep. That delegate also initializes sounds
                        // and, for text views, loads details. This branch sends no list change.
                        case "All Games":
                            GamesViewModelBase allGamesViewModel = App.MainViewModel.GetGamesView(FilterType.All);
                            defaultViewModel = allGamesViewModel;
                            Threading.Queue(delegate
                            {
                                System.Threading.Thread.Sleep(250);
                                allGamesViewModel?.Init(FilterType.All, string.Empty, null, null);
                                App.MainViewModel.Sound?.InitializeSounds(null);
                                (allGamesViewModel as TextGamesViewModel)?.LoadDetails();
                            });
                            viewTelemetry = "All Games";
                            break;
                        case "Playlists":
                            defaultViewModel = App.MainViewModel.GetPlaylistsView();
                            LedBlinky.ListChange("Playlists");
                            viewTelemetry = "Playlists";
                            break;
                        case "Publishers":
                            TextFiltersViewModel publishersViewModel = new TextFiltersViewModel(FilterType.Publisher);
                            publishersViewModel.Populate(true, false, false);
                            defaultViewModel = publishersViewModel;
                            LedBlinky.ListChange("Publishers");
                            viewTelemetry = "Publishers";
                            break;
                        case "Play Modes":
                            TextFiltersViewModel playModesViewModel = new TextFiltersViewModel(FilterType.PlayMode);
                            playModesViewModel.Populate(true, false, false);
                            defaultViewModel = playModesViewModel;
                            LedBlinky.ListChange("PlayModes");
                            viewTelemetry = "Play Modes";
                            break;
                        case "Developers":
                            TextFiltersViewModel developersViewModel = new TextFiltersViewModel(FilterType.Developer);
                            developersViewModel.Populate(true, false, false);
                            defaultViewModel = developersViewModel;
                            LedBlinky.ListChange("Developers");
                            viewTelemetry = "Developers";
                            break;
                        // Any other value, including "Platforms" and a null DefaultView, shows the
                        // platforms view.
                        default:
                            defaultViewModel = App.MainViewModel.GetPlatformsView();
                            LedBlinky.ListChange("Platforms");
                            viewTelemetry = "Platforms";
                            break;
                    }
                    // resetTree is false because the stack is already empty here.
                    ShowViewModel(defaultViewModel, resetTree: false, viewTelemetry);
                    return true;
                }
                // Reading ActiveViewModel can push a new system menu when the popped view was the
                // only one. For example, popping a lone games view leaves the stack empty, so the
                // getter creates the system menu and that menu becomes the revealed view.
                childViewModelBase2 = ActiveViewModel;
                UpdateCurrentTheme(childViewModelBase2);
                // The rest of this path repeats ShowViewModel's steps without pushing, since the
                // revealed view is already on top. It adds the plugin re-announcement or details
                // reload for the revealed view.
                OnPropertyChanged("ActiveViewModel");
                // Telemetry theme: start with the global theme; replace it with the platform's own
                // theme only for a games view filtered by platform whose theme is non-empty; fall
                // back to "Default" if still empty; finally any non-blank override wins. For
                // example, a platform-filtered view whose platform theme is "X", with no override,
                // reports "X".
                string text = Root.DataManager?.GetGlobalBigBoxSettings()?.Theme;
                string telemetry = null;
                if (childViewModelBase2 is GamesViewModelBase gamesViewModelBase3)
                {
                    // Telemetry names the platform title when set, otherwise the games view's name
                    // or the filters view's title. Other view types send null.
                    telemetry = (gamesViewModelBase3.PlatformTitle ?? gamesViewModelBase3.Name);
                    if (gamesViewModelBase3.Platform is Platform platform && gamesViewModelBase3.FilterType == FilterType.Platform && !string.IsNullOrEmpty(platform.BigBoxTheme))
                    {
                        text = platform.BigBoxTheme;
                    }
                }
                else if (childViewModelBase2 is PlatformFiltersViewModelBase platformFiltersViewModelBase)
                {
                    telemetry = (platformFiltersViewModelBase.PlatformTitle ?? platformFiltersViewModelBase.Title);
                }
                if (string.IsNullOrEmpty(text))
                {
                    text = "Default";
                }
                if (!string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride))
                {
                    text = Root.BigBoxThemeOverride;
                }
                Telemetry.ThemeChanged(text);
                // The view name has every "ViewModel" substring removed, so TextGamesViewModel is
                // reported as "TextGames".
                Telemetry.ViewChanged(childViewModelBase2.GetType().Name.Replace("ViewModel", string.Empty), telemetry);
                // Reverse() turns the top-first enumeration into bottom-up order, giving for
                // example "SystemViewModel > TextGamesViewModel". A null entry contributes an
                // empty name.
                Root.Logging?.PublishInfo("New Navigation Manager stack: " + string.Join(" > ", from i in m_Stack.Reverse()
                                                                                                 select i?.GetType()?.Name ?? string.Empty).Trim());
                FiltersViewModelBase filtersViewModelBase3 = childViewModelBase2 as FiltersViewModelBase;
                GamesViewModelBase gamesViewModel = childViewModelBase2 as GamesViewModelBase;
                if (filtersViewModelBase3 != null)
                {
                    // A loaded view with a details model re-announces its current selection to
                    // plugins. Platform filters views pass the selected platform's name as the
                    // filter value, and other filters views pass the selected filter's name. A
                    // view without a details model reloads its details instead.
                    if (filtersViewModelBase3.IsLoaded && filtersViewModelBase3.DetailsViewModel != null)
                    {
                        if (!(filtersViewModelBase3 is PlatformFiltersViewModelBase platformFiltersViewModelBase2))
                        {
                            filtersViewModelBase3.OnPluginSelectionChanged(filtersViewModelBase3.FilterType, filtersViewModelBase3.SelectedFilter?.Name, filtersViewModelBase3.SelectedPlatform);
                        }
                        else
                        {
                            platformFiltersViewModelBase2.OnPluginSelectionChanged(platformFiltersViewModelBase2.FilterType, platformFiltersViewModelBase2.SelectedPlatform?.Name, platformFiltersViewModelBase2.SelectedPlatform);
                        }
                    }
                    else
                    {
                        filtersViewModelBase3.ReloadDetails();
                    }
                    filtersViewModelBase3.RefreshGameImages();
                    filtersViewModelBase3.ResumeVideo();
                    App.MarqueeViewModel?.SelectPlatform(filtersViewModelBase3.SelectedPlatform);
                }
                if (childViewModelBase2 is DiscoveryPageViewModel discoveryPageViewModel)
                {
                    discoveryPageViewModel.ResumeVideo();
                    if (discoveryPageViewModel.ActiveItem is Platform platform2)
                    {
                        App.MarqueeViewModel?.SelectPlatform(platform2);
                    }
                    else if (discoveryPageViewModel.ActiveItem is Game game)
                    {
                        App.MarqueeViewModel?.SelectGame(game);
                    }
                }
                // Games views follow the same pattern: plugins hear the filter type, name,
                // platform and selected game, or else details are reloaded. Then images refresh,
                // video resumes and the marquee shows the selected game.
                if (gamesViewModel != null)
                {
                    if (gamesViewModel.IsLoaded && gamesViewModel.GameDetailsViewModel != null)
                    {
                        gamesViewModel.OnPluginSelectionChanged(gamesViewModel.FilterType, gamesViewModel.Name, gamesViewModel.Platform, gamesViewModel.SelectedGame);
                    }
                    else
                    {
                        gamesViewModel.ReloadDetails();
                    }
                    gamesViewModel.RefreshGameImages();
                    gamesViewModel.ResumeVideo();
                    App.MarqueeViewModel?.SelectGame(gamesViewModel.SelectedGame);
                }
                // Images views leave background music as it is. For every other view the music
                // restarts using the current theme's settings.
                if (!(childViewModelBase2 is ImagesViewModel))
                {
                    BigBoxSettings currentThemeSpecificBigBoxSettings = Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings();
                    if (currentThemeSpecificBigBoxSettings != null)
                    {
                        bool shuffleBackgroundMusic = currentThemeSpecificBigBoxSettings.ShuffleBackgroundMusic;
                        // The volume is the theme's music volume scaled by the master volume and
                        // truncated toward zero, so 75 * 0.5 = 37.5 becomes 37.
                        int masterVolume = (int)((double)currentThemeSpecificBigBoxSettings.VolumeBackgroundMusic * currentThemeSpecificBigBoxSettings.GetMasterVolume());
                        bool usePlatformPlaylistCategorySpecificBackgroundMusic = currentThemeSpecificBigBoxSettings.UsePlatformPlaylistCategorySpecificBackgroundMusic;
                        // The category comes from the filters view's selected parent when that is
                        // a platform category. Otherwise it is the first stored category whose
                        // name equals the games view's platform category. With no match,
                        // FirstOrDefault returns a default pair whose Value is null, so category
                        // is null. With no games view, the comparison is against null.
                        PlatformCategory category = ((filtersViewModelBase3 != null) ? (filtersViewModelBase3.SelectedParent as PlatformCategory) : null) ?? (from pc in Root.DataManager.PlatformCategories
                                                                                                                                                           where pc.Value.Name == gamesViewModel?.Platform?.Category
                                                                                                                                                           select pc).FirstOrDefault().Value;
                        Music.StartBackgroundMusic(shuffleBackgroundMusic, masterVolume, usePlatformPlaylistCategorySpecificBackgroundMusic, category, gamesViewModel?.Platform);
                    }
                }
                return true;
            }
            // Reached only when the stack was empty on entry. ActiveViewModel then supplies the
            // view to show, with telemetry naming its platform or title, or "Going Back..." if
            // neither applies.
            string navTelemetry = null;
            if (ActiveViewModel is GamesViewModelBase gamesViewModelBase4)
            {
                navTelemetry = (gamesViewModelBase4.PlatformTitle ?? gamesViewModelBase4.Name);
            }
            else if (ActiveViewModel is PlatformFiltersViewModelBase platformFiltersViewModelBase3)
            {
                navTelemetry = (platformFiltersViewModelBase3.PlatformTitle ?? platformFiltersViewModelBase3.Title);
            }
            ShowViewModel(ActiveViewModel, resetTree: false, navTelemetry ?? "Going Back...");
            return true;
        }
        /// <summary>
        /// Unwinds to the nearest games view on the stack. When there is none, the whole stack is
        /// replaced with the All Games view.
        /// </summary>
        public void BackToGames()
        {
            bool foundGamesView = false;
            int viewsAboveGames = 0;
            // Counts entries from the top down to the first games view. For a stack of
            // [ImagesViewModel, TextGamesViewModel, SystemViewModel], top first, viewsAboveGames
            // is 1.
            foreach (ChildViewModelBase item in m_Stack)
            {
                if (item is GamesViewModelBase)
                {
                    foundGamesView = true;
                    break;
                }
                viewsAboveGames++;
            }
            if (foundGamesView)
            {
                List<ChildViewModelBase> disposables = new List<ChildViewModelBase>();
                // The loop also stops if the stack runs out. Each popped view has its video paused
                // or disposed at once. The views themselves are disposed on a queued delegate
                // after a 1000 ms sleep, followed by a garbage collection pass.
                for (int i = 0; i < viewsAboveGames && m_Stack.TryPop(out ChildViewModelBase childViewModelBase); i++)
                {
                    disposables.Add(childViewModelBase);
                    if (childViewModelBase is FiltersViewModelBase filtersViewModelBase)
                    {
                        filtersViewModelBase.PauseVideo();
                    }
                    else if (childViewModelBase is GamesViewModelBase gamesViewModelBase)
                    {
                        gamesViewModelBase.DisposeVideo(true);
                    }
                }
                Threading.Queue(delegate
                {
                    System.Threading.Thread.Sleep(1000);
                    foreach (ChildViewModelBase item2 in disposables)
                    {
                        item2.Dispose();
                    }
                    GarbageCollection.Process();
                });
                // The games view is popped too because ShowViewModel pushes its argument. Without
                // this pop it would sit on the stack twice.
                m_Stack.TryPop(out ChildViewModelBase gamesView);
                ShowViewModel(gamesView, resetTree: false, "Went Back...");
            }
            else
            {
                // With no games view on the stack, resetTree clears every entry before the All
                // Games view is pushed, and a select sound plays.
                GamesViewModelBase allGamesViewModel = App.MainViewModel.GetGamesView(FilterType.All);
                LoadViewModel(allGamesViewModel, resetTree: true, "All Games");
                App.MainViewModel.Sound?.PlaySelect();
            }
        }
        /// <summary>
        /// Shows a new view on top, pausing the outgoing one first. With resetTree set, it instead
        /// clears the stack around the view. Passing the view already on top with resetTree false
        /// does nothing, and so does passing null.
        /// </summary>
        public void LoadViewModel(ChildViewModelBase model, bool resetTree, string telemetry)
        {
            Root.Logging?.PublishInfo("Navigation Manager loading new view");
            ChildViewModelBase childViewModelBase;
            // Reading ActiveViewModel here can itself push a system menu onto an empty stack after
            // startup.
            if (model != null && ActiveViewModel != model)
            {
                // The outgoing top view keeps its place beneath the new one. Its video pauses,
                // music goes through StopAndResumeBackground, and a filters or games view that is
                // not loaded drops its details.
                if (m_Stack.TryPeek(out childViewModelBase))
                {
                    if (childViewModelBase is FiltersViewModelBase filtersViewModelBase)
                    {
                        filtersViewModelBase.PauseVideo();
                        Music.StopAndResumeBackground();
                        if (!filtersViewModelBase.IsLoaded)
                        {
                            filtersViewModelBase.UnloadDetails();
                        }
                    }
                    else if (childViewModelBase is GamesViewModelBase gamesViewModelBase)
                    {
                        gamesViewModelBase.PauseVideo();
                        Music.StopAndResumeBackground();
                        if (!gamesViewModelBase.IsLoaded)
                        {
                            gamesViewModelBase.UnloadDetails();
                        }
                    }
                    else if (childViewModelBase is DiscoveryPageViewModel discoveryPageViewModel)
                    {
                        discoveryPageViewModel.PauseVideo();
                        Music.StopAndResumeBackground();
                    }
                }
                ShowViewModel(model, resetTree, telemetry);
            }
            else if (model != null & resetTree)
            {
                // Reached when the model is already on top and resetTree is set. Every entry is
                // popped, the model is kept out of the disposal list, the rest are disposed on a
                // queued delegate after an 800 ms sleep, and the model is pushed back as the sole
                // entry. This path raises no change, sends no telemetry and does not restart
                // music.
                List<IDisposable> disposables = new List<IDisposable>();
                while (m_Stack.TryPop(out childViewModelBase))
                {
                    if (childViewModelBase != model)
                    {
                        disposables.Add(childViewModelBase);
                    }
                }
                Threading.Queue(delegate
                {
                    System.Threading.Thread.Sleep(800);
                    foreach (IDisposable item in disposables)
                    {
                        item.Dispose();
                    }
                    GarbageCollection.Process();
                });
                m_Stack.Push(model);
            }
        }
        /// <summary>
        /// Every input handler follows one pattern. The active view's plugin hook gets the key
        /// first, and a true result from it stops the key from reaching the view itself. With no
        /// active view, false is returned.
        /// </summary>
        public bool OnDown(bool held, bool onlyPressed)
        {
            ChildViewModelBase activeViewModel = ActiveViewModel;
            if (activeViewModel != null)
            {
                if (activeViewModel.OnPluginDown(held))
                {
                    return true;
                }
                return activeViewModel.OnDown(held, onlyPressed);
            }
            return false;
        }
        public bool OnEnter()
        {
            ChildViewModelBase activeViewModel = ActiveViewModel;
            if (activeViewModel != null)
            {
                if (activeViewModel.OnPluginEnter())
                {
                    return true;
                }
                return activeViewModel.OnEnter();
            }
            return false;
        }
        /// <summary>
        /// Here held goes only to the view; the plugin escape hook takes no arguments.
        /// </summary>
        public bool OnEscape(bool held)
        {
            ChildViewModelBase activeViewModel = ActiveViewModel;
            if (activeViewModel != null)
            {
                if (activeViewModel.OnPluginEscape())
                {
                    return true;
                }
                return activeViewModel.OnEscape(held);
            }
            return false;
        }
        /// <summary>
        /// held goes to the plugin hook, while the view receives both held and onlyPressed.
        /// </summary>
        public bool OnLeft(bool held, bool onlyPressed)
        {
            ChildViewModelBase activeViewModel = ActiveViewModel;
            if (activeViewModel != null)
            {
                if (activeViewModel.OnPluginLeft(held))
                {
                    return true;
                }
                return activeViewModel.OnLeft(held, onlyPressed);
            }
            return false;
        }
        /// <summary>
        /// Makes model the visible view. The theme is updated before the view resumes. The push
        /// happens before the ActiveViewModel notification, so listeners reading the getter get the
        /// new view. A null model fails at the telemetry step.
        /// </summary>
        private void ShowViewModel(ChildViewModelBase model, bool resetTree, string telemetry)
        {
            Root.Logging?.PublishInfo($"Navigation manager changing views. ResetTree: {resetTree}");
            UpdateCurrentTheme(model);
            FiltersViewModelBase filtersViewModelBase = model as FiltersViewModelBase;
            GamesViewModelBase gamesViewModel = model as GamesViewModelBase;
            if (filtersViewModelBase != null)
            {
                filtersViewModelBase.RefreshGameImages();
                filtersViewModelBase.ResumeVideo();
                App.MarqueeViewModel?.SelectPlatform(filtersViewModelBase.SelectedPlatform);
            }
            if (gamesViewModel != null)
            {
                gamesViewModel.RefreshGameImages();
                gamesViewModel.ResumeVideo();
                App.MarqueeViewModel?.SelectGame(gamesViewModel.SelectedGame);
            }
            if (model is DiscoveryPageViewModel discoveryPageViewModel)
            {
                discoveryPageViewModel.ResumeVideo();
                if (discoveryPageViewModel.ActiveItem is Platform platform)
                {
                    App.MarqueeViewModel?.SelectPlatform(platform);
                }
                else if (discoveryPageViewModel.ActiveItem is Game game)
                {
                    App.MarqueeViewModel?.SelectGame(game);
                }
            }
            // resetTree empties the stack first so that model ends up as the only entry. The
            // popped views are disposed on a queued delegate after an 800 ms sleep, followed by a
            // garbage collection pass.
            if (resetTree)
            {
                List<IDisposable> disposables = new List<IDisposable>();
                while (m_Stack.TryPop(out ChildViewModelBase childViewModelBase2))
                {
                    disposables.Add(childViewModelBase2);
                }
                Threading.Queue(delegate
                {
                    System.Threading.Thread.Sleep(800);
                    foreach (IDisposable item in disposables)
                    {
                        item.Dispose();
                    }
                    GarbageCollection.Process();
                });
            }
            m_Stack.Push(model);
            OnPropertyChanged("ActiveViewModel");
            // Telemetry theme and stack logging follow the same rules as in Back.
            string text = Root.DataManager?.GetGlobalBigBoxSettings()?.Theme;
            if (model is GamesViewModelBase gamesViewModelBase2)
            {
                if (gamesViewModelBase2.Platform is Platform platform2 && gamesViewModelBase2.FilterType == FilterType.Platform && !string.IsNullOrEmpty(platform2.BigBoxTheme))
                {
                    text = platform2.BigBoxTheme;
                }
            }
            if (string.IsNullOrEmpty(text))
            {
                text = "Default";
            }
            if (!string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride))
            {
                text = Root.BigBoxThemeOverride;
            }
            Telemetry.ThemeChanged(text);
            Telemetry.ViewChanged(model.GetType().Name.Replace("ViewModel", string.Empty), telemetry);
            Root.Logging?.PublishInfo("New Navigation Manager stack: " + string.Join(" > ", from i in m_Stack.Reverse()
                                                                                             select i?.GetType()?.Name ?? string.Empty).Trim());
            // The condition is also true for a null filters view, but the null-conditional call
            // then does nothing, so only an unloaded filters view reloads its details.
            if (filtersViewModelBase?.IsLoaded != true)
            {
                filtersViewModelBase?.ReloadDetails();
            }
            // Set after the first push, so from then on an emptied stack yields a new system menu
            // rather than null.
            initialized = true;
            // Music handling mirrors Back, with the same volume truncation and category lookup.
            if (!(model is ImagesViewModel))
            {
                BigBoxSettings currentThemeSpecificBigBoxSettings = Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings();
                if (currentThemeSpecificBigBoxSettings != null)
                {
                    bool shuffleBackgroundMusic = currentThemeSpecificBigBoxSettings.ShuffleBackgroundMusic;
                    int masterVolume = (int)((double)currentThemeSpecificBigBoxSettings.VolumeBackgroundMusic * currentThemeSpecificBigBoxSettings.GetMasterVolume());
                    bool usePlatformPlaylistCategorySpecificBackgroundMusic = currentThemeSpecificBigBoxSettings.UsePlatformPlaylistCategorySpecificBackgroundMusic;
                    PlatformCategory category = ((filtersViewModelBase != null) ? (filtersViewModelBase.SelectedParent as PlatformCategory) : null) ?? (from pc in Root.DataManager.PlatformCategories
                                                                                                                                                       where pc.Value.Name == gamesViewModel?.Platform?.Category
                                                                                                                                                       select pc).FirstOrDefault().Value;
                    Music.StartBackgroundMusic(shuffleBackgroundMusic, masterVolume, usePlatformPlaylistCategorySpecificBackgroundMusic, category, gamesViewModel?.Platform);
                }
            }
        }
        /// <summary>
        /// Page up and page down carry no held flag; otherwise they follow the same plugin-first
        /// order.
        /// </summary>
        public bool OnPageDown()
        {
            ChildViewModelBase activeViewModel = ActiveViewModel;
            if (activeViewModel != null)
            {
                if (activeViewModel.OnPluginPageDown())
                {
                    return true;
                }
                return activeViewModel.OnPageDown();
            }
            return false;
        }
        public bool OnPageUp()
        {
            ChildViewModelBase activeViewModel = ActiveViewModel;
            if (activeViewModel != null)
            {
                if (activeViewModel.OnPluginPageUp())
                {
                    return true;
                }
                return activeViewModel.OnPageUp();
            }
            return false;
        }
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public bool OnRight(bool held, bool onlyPressed)
        {
            ChildViewModelBase activeViewModel = ActiveViewModel;
            if (activeViewModel != null)
            {
                if (activeViewModel.OnPluginRight(held))
                {
                    return true;
                }
                return activeViewModel.OnRight(held, onlyPressed);
            }
            return false;
        }
        public bool OnUp(bool held, bool onlyPressed)
        {
            ChildViewModelBase activeViewModel = ActiveViewModel;
            if (activeViewModel != null)
            {
                if (activeViewModel.OnPluginUp(held))
                {
                    return true;
                }
                return activeViewModel.OnUp(held, onlyPressed);
            }
            return false;
        }
        /// <summary>
        /// Replaces the top entry instead of stacking on it, so going back from the new view skips
        /// the replaced one. Filters and games views only pause their video here, and the replaced
        /// view goes to DelayDispose. If the stack was empty, the model is simply pushed.
        /// </summary>
        public void SwapViewModel(ChildViewModelBase model, string telemetry)
        {
            // The ActiveViewModel read may push a system menu onto an empty stack, and that menu
            // then becomes the entry swapped out.
            if (model == null || ActiveViewModel == model)
            {
                return;
            }
            Root.Logging?.PublishInfo("Navigation Manager swapping view");
            if (m_Stack.TryPop(out ChildViewModelBase childViewModelBase))
            {
                if (childViewModelBase is FiltersViewModelBase filtersViewModelBase)
                {
                    filtersViewModelBase.PauseVideo();
                }
                else if (childViewModelBase is GamesViewModelBase gamesViewModelBase)
                {
                    gamesViewModelBase.PauseVideo();
                }
                ChildViewModelBase.DelayDispose(childViewModelBase);
            }
            ShowViewModel(model, resetTree: false, telemetry);
        }
        /// <summary>
        /// Runs the start's choice of the initial view on the UI thread while holding the stack's
        /// lock. The lock is re-entrant there, and readers on other threads wait on it without
        /// holding the UI thread.
        /// </summary>
        public void ShowInitialView(Action show)
        {
            Threading.Invoke(delegate
            {
                lock (m_Stack)
                {
                    show();
                }
            });
        }
        /// <summary>
        /// Walks every entry, not just the top, so each system menu at any depth updates its locked
        /// state. A system menu that the ActiveViewModel getter creates later is not covered by
        /// this call.
        /// </summary>
        public void UpdateLockState()
        {
            foreach (ChildViewModelBase item in m_Stack)
            {
                if (item is SystemViewModel systemViewModel)
                {
                    systemViewModel.SetLockedState();
                }
            }
        }
    }
}
