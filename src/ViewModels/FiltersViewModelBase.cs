/*
 * Lists the values of one FilterType and shows details, a main image, video and favorite/recent
 * game rows for the selected value; the FilterType covers genres, platforms, playlists, developers
 * and the rest. It is a Caliburn.Micro view model base for the BigBox filter screens. Populate
 * builds Filters from Root.DataManager, and setting SelectedFilter calls LoadSelectedDetails.
 * After an optional delay, that runs LoadDetails on a new thread or through Threading.Queue to
 * gather the matching games and publish the image, details, box-row and background properties the
 * view binds to. A static Guid token, detailsInstance, is shared by every instance: each new load
 * writes a fresh token, and LoadDetails stops at its next check once the token differs. The OnUp,
 * OnDown, OnLeft, OnRight, OnEnter and OnEscape handlers move focus between the filter list, the
 * index and the two box rows, and step through platform categories with a parent stack.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using Unbroken.ValtaLor.Windows.Transitions;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Windows.Views;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    /// <summary>
    /// Derived classes must supply OnMoveNext and OnMovePrevious; input handling, loading and
    /// disposal are shared here, and the virtual members can be overridden.
    /// </summary>
    public abstract class FiltersViewModelBase : ChildViewModelBase
    {

        /// <summary>
        /// Incremented once per constructed instance and decremented once in Dispose(true), so it
        /// counts instances not yet disposed; the disposing guard in Dispose keeps a second call
        /// from decrementing again.
        /// </summary>
        public static int NondisposedCount { get; protected set; } = 0;

        /// <summary>
        /// Set once in the constructor from the filter type and passed to LedBlinky.ListChange
        /// whenever focus returns from a box row to the filter list; for the Platform type it stays
        /// null.
        /// </summary>
        public string LedBlinkyListName { get; }

        protected readonly FilterType filterType;
        protected FiltersViewModelBase(FilterType filterType) : base()
        {
            FiltersViewModelBase.NondisposedCount++;
            this.filterType = filterType;
            // CreateIndex builds the index entries with the given MenuItemViewModel factory and
            // writes the initial visibility straight into the indexVisibility field through the
            // out parameter, so no change notification is raised for it.
            this.Index = MainViewModel.CreateIndex((text, action) => new MenuItemViewModel(text, action, false), out this.indexVisibility, false);
            // Title gets the label upper-cased in the current culture and TitleProperCase keeps it
            // as stored; an enum value not handled here leaves both null and LedBlinkyListName
            // null.
            switch (filterType)
            {
                case FilterType.Genre:
                    this.Title = Strings.LabelGenresNoColon.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelGenresNoColon;
                    this.LedBlinkyListName = "Genres";
                    break;
                case FilterType.Platform:
                    this.Title = Strings.LabelPlatforms.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelPlatforms;
                    // The Platform type has no list name here, so every
                    // LedBlinky.ListChange(this.LedBlinkyListName) call passes null for it.
                    this.LedBlinkyListName = null;
                    break;
                case FilterType.Developer:
                    this.Title = Strings.LabelDevelopers.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelDevelopers;
                    this.LedBlinkyListName = "Developers";
                    break;
                case FilterType.Publisher:
                    this.Title = Strings.LabelPublishers.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelPublishers;
                    this.LedBlinkyListName = "Publishers";
                    break;
                case FilterType.Rating:
                    this.Title = Strings.LabelRatings.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelRatings;
                    this.LedBlinkyListName = "Ratings";
                    break;
                case FilterType.PlayMode:
                    this.Title = Strings.LabelPlayModes.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelPlayModes;
                    this.LedBlinkyListName = "PlayModes";
                    break;
                case FilterType.Region:
                    this.Title = Strings.LabelRegions.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelRegions;
                    this.LedBlinkyListName = "Regions";
                    break;
                case FilterType.Series:
                    this.Title = Strings.LabelSeriesNoColon.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelSeriesNoColon;
                    this.LedBlinkyListName = "Series";
                    break;
                case FilterType.Status:
                    this.Title = Strings.LabelStatuses.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelStatuses;
                    this.LedBlinkyListName = "Statuses";
                    break;
                case FilterType.Source:
                    this.Title = Strings.LabelSources.ToUpper(CultureInfo.CurrentCulture);
                    this.TitleProperCase = Strings.LabelSources;
                    this.LedBlinkyListName = "Sources";
                    break;
                // None is rejected at construction; Populate and GetGames throw the same exception
                // for it, so an instance never runs with None.
                case FilterType.None:
                    throw new InvalidOperationException("FilterType.None is not valid for the filters views.");
            }
        }


        /// <summary>
        /// OnUp sets this to (0, 1) and OnDown to (0, -1) just before they change SelectedFilter.
        /// It is reset to (0, 0) when NavigationInProgress turns false.
        /// </summary>
        private Point navDirection;
        public Point NavigationDirection
        {
            get => this.navDirection;
            set
            {
                this.navDirection = value;
                this.NotifyOfPropertyChange(() => this.NavigationDirection);
            }
        }


        private bool navigationInProgress; // Do not bind
        /// <summary>
        /// True from the moment a selection change starts a details load until LoadSelectedDetails
        /// is about to run LoadDetails. Because equal values return early, the counters move only
        /// on a real transition: false to true increments NavigationStartedCounter and true to
        /// false increments NavigationEndedCounter.
        /// </summary>
        public bool NavigationInProgress
        {
            get => this.navigationInProgress;
            set
            {
                if (value == this.navigationInProgress)
                    return;

                this.navigationInProgress = value;

                this.NotifyOfPropertyChange(() => this.NavigationInProgress);

                if (!value)
                {
                    // The direction is cleared before the ended counter ticks, so the counter
                    // change comes after the reset to (0, 0).
                    this.NavigationDirection = new Point(0, 0);
                    this.NavigationEndedCounter++;
                }
                else
                    this.NavigationStartedCounter++;
            }
        }


        private int navigationStartedCounter; // Do not bind
        /// <summary>
        /// Changed only through NavigationInProgress; assigning the current value raises no
        /// notification. NavigationEndedCounter below follows the same rule.
        /// </summary>
        public int NavigationStartedCounter
        {
            get => this.navigationStartedCounter;
            set
            {
                if (value == this.navigationStartedCounter)
                    return;

                this.navigationStartedCounter = value;
                this.NotifyOfPropertyChange(() => this.NavigationStartedCounter);
            }
        }

        private int navigationEndedCounter; // Do not bind
        public int NavigationEndedCounter
        {
            get => this.navigationEndedCounter;
            set
            {
                if (value == this.navigationEndedCounter)
                    return;

                this.navigationEndedCounter = value;
                this.NotifyOfPropertyChange(() => this.NavigationEndedCounter);
            }
        }

        /// <summary>
        /// Assigned by LoadDetails from the size of the list GetGames returned, or 0 when that list
        /// is null; equal values raise no notification.
        /// </summary>
        private int gamesCount;
        /// <summary>
        /// Gets the number of games that are filtered.
        /// </summary>
        public int GamesCount
        {
            get => this.gamesCount;
            set
            {
                if (value == this.gamesCount)
                    return;

                this.gamesCount = value;
                this.NotifyOfPropertyChange(() => this.GamesCount);
            }
        }

        /// <summary>
        /// Zero until Populate has built Filters. Populate raises the Count notification only when
        /// it is not called with first set to true.
        /// </summary>
        public virtual int Count => this.Filters?.Count ?? 0;

        private bool isLoaded;
        /// <summary>
        /// Cleared when LoadSelectedDetails starts and when OnEnter drills into a category, and set
        /// only when LoadDetails reaches its end under a current token. RefreshIfNeeded restarts a
        /// load when this is false and the last attempt aborted. No change notification is raised.
        /// </summary>
        public bool IsLoaded
        {
            get => this.isLoaded;
            set => this.isLoaded = value;
        }

        /// <summary>
        /// This is set within the constructor of the parent view model. It determines if this is just the playlists view or the standard one.
        /// </summary>
        private bool playlistsOnly;
        /// <summary>
        /// When true, Populate lists playlists instead of platforms, and Title is replaced with the
        /// upper-cased playlists label. TitleProperCase keeps the constructor value, and no
        /// notification is raised, so a change made after the view has read Title does not reach
        /// it.
        /// </summary>
        public bool PlaylistsOnly
        {
            get => this.playlistsOnly;
            set
            {
                this.playlistsOnly = value;
                if (value)
                    this.Title = Strings.LabelPlaylists.ToUpper(CultureInfo.CurrentCulture);
            }
        }

        private Platform selectedParent;
        /// <summary>
        /// Null means the root list of platform categories; otherwise Populate lists the visible
        /// children of this parent. OnEnter pushes the old value onto parentHistory before
        /// replacing it, and OnEscape pops it back.
        /// </summary>
        public Platform SelectedParent
        {
            get => this.selectedParent;
            set
            {
                this.selectedParent = value;
                this.NotifyOfPropertyChange(() => this.SelectedParent);
            }
        }

        /// <summary>
        /// This is set within the constructor of the parent view model. It determines if it will show all other platforms (such as System Default) under one platform category in a platform category or its platforms,
        /// which is determined by SelectedParent (null for the platform categories).
        /// </summary>
        private bool usePlatformCategories;
        /// <summary>
        /// When true, Populate builds the category tree and the input handlers can step into and
        /// out of categories. As with PlaylistsOnly, only Title is replaced and nothing is
        /// notified.
        /// </summary>
        public bool UsePlatformCategories
        {
            get => this.usePlatformCategories;
            set
            {
                this.usePlatformCategories = value;
                if (value)
                    this.Title = Strings.LabelCategories.ToUpper(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Holds the parents above SelectedParent, innermost on top: OnEnter pushes, OnEscape pops,
        /// and an empty stack on Escape falls back to null, the root list.
        /// </summary>
        protected readonly Stack<Platform> parentHistory = new Stack<Platform>(); // Use this to save the last selected parent category when going back


        /// <summary>
        /// Box lists built and owned by LoadDetails: each new load disposes the previous pair
        /// before building the next one, and they are then published through TopBoxesViewModel and
        /// BottomBoxesViewModel.
        /// </summary>
        protected ThumbnailListViewModel top;
        protected ThumbnailListViewModel bottom;

        /// <summary>
        /// Backing fields of TopBoxesViewModel and BottomBoxesViewModel; the input handlers read
        /// and change their SelectedItem directly to move a selection between rows.
        /// </summary>
        protected ThumbnailListViewModel topBoxesViewModel;
        protected ThumbnailListViewModel bottomBoxesViewModel;

        /// <summary>
        /// Become true the first time the view reads TopBoxesView or BottomBoxesView. OnUp and
        /// OnDown only jump into the other row when that row's flag is set and the row has items.
        /// </summary>
        protected bool usingTopBoxes;
        protected bool usingBottomBoxes;

        /// <summary>
        /// When set, LoadDetails replays OnEscape or OnEnter on the dispatcher at Input priority
        /// once loading finishes, and clears the flag first.
        /// </summary>
        protected bool escapeDelayed;
        protected bool enterDelayed;

        /// <summary>
        /// detailsLoadAborted is true when the last LoadDetails returned early. disposing makes the
        /// video and background setters reject new models once Dispose has begun. stretchVideo is
        /// set only by AttachView. newPlatformBackgroundVideoPath holds the video path found by the
        /// last load and is compared on the next one.
        /// </summary>
        private bool detailsLoadAborted;
        private bool disposing;
        private bool stretchVideo;
        private string newPlatformBackgroundVideoPath;

        /// <summary>
        /// Filled by the matching public getters each time they are read, so SetSelectorDirections
        /// flips the direction of the instances last handed to the view.
        /// </summary>
        private TransitionSelector imageTransitionSelector;
        private TransitionSelector backgroundTransitionSelector;
        private TransitionSelector topBoxesTransitionSelector;
        private TransitionSelector bottomBoxesTransitionSelector;
        private TransitionSelector detailsTransitionSelector;

        public FilterType FilterType
        {
            get { return this.filterType; }
        }

        private Visibility indexVisibility;
        public Visibility IndexVisibility
        {
            get { return this.indexVisibility; }
            set
            {
                if (this.indexVisibility == value)
                    return;

                this.indexVisibility = value;
                this.NotifyOfPropertyChange(() => this.IndexVisibility);
            }
        }

        private Platform activePlatform;
        public Platform ActivePlatform
        {
            get { return this.activePlatform; }
            set
            {
                this.activePlatform = value;
                this.NotifyOfPropertyChange(() => this.ActivePlatform);
            }
        }

        /// <summary>
        /// Null for every type other than Platform, and for a platform-type row whose Platform is
        /// null.
        /// </summary>
        public virtual Platform SelectedPlatform { get { return this.FilterType == FilterType.Platform ? this.SelectedFilter?.Platform : null; } }
        private string platformTitle;
        public string PlatformTitle
        {
            get { return this.platformTitle; }
            set { this.platformTitle = value; }
        }

        protected bool indexEnabled;
        private bool _indexActive;
        /// <summary>
        /// Turning this on makes the index visible and turning it off collapses it. Only
        /// IndexVisibility raises a notification, not IndexActive itself. While active, OnUp and
        /// OnDown move SelectedIndex instead of SelectedFilter, and OnEnter, OnEscape or a lone
        /// Right press close it.
        /// </summary>
        public bool IndexActive
        {
            get
            {
                return this._indexActive;
            }

            set
            {
                if (this._indexActive == value)
                    return;

                this.IndexVisibility = !value ? Visibility.Collapsed : Visibility.Visible;

                this._indexActive = value;
            }
        }

        private ImageVideoView backgroundView;
        /// <summary>
        /// Each read locates and binds a new view for the current BackgroundViewModel and remembers
        /// it in backgroundView, so the setter can delay-dispose the view last handed out. When the
        /// located view is an ImageVideoView its video is always stretched; any other view is
        /// returned as located.
        /// </summary>
        public UIElement BackgroundView
        {
            get
            {
                if (this.BackgroundViewModel == null)
                    return null;

                var v = ViewLocator.LocateForModel(this.BackgroundViewModel, null, null);
                this.backgroundView = v as ImageVideoView;
                if (this.backgroundView != null)
                {
                    this.backgroundView.StretchVideo = true;
                }

                ViewModelBinder.Bind(this.BackgroundViewModel, v, null);
                return v;
            }
        }

        private PropertyChangedBase backgroundViewModel;
        /// <summary>
        /// Once Dispose has begun, an incoming disposable model is delay-disposed and never stored.
        /// Otherwise the previously located view, not the old model, is delay-disposed here; the
        /// Loaded* callbacks dispose the old model themselves before assigning. Only BackgroundView
        /// is notified, which makes the binding read the getter and build a fresh view.
        /// </summary>
        public PropertyChangedBase BackgroundViewModel
        {
            get { return this.backgroundViewModel; }
            set
            {
                if (this.disposing)
                {
                    if (value is IDisposable d)
                    {
                        ChildViewModelBase.DelayDispose(d);
                    }

                    return;
                }

                if (this.backgroundViewModel == value)
                    return;

                ChildViewModelBase.DelayDispose(this.backgroundView);
                this.backgroundViewModel = value;
                this.NotifyOfPropertyChange(() => this.BackgroundView);
            }
        }

        private string _deviceImagePath;
        private ImageViewModel deviceImage;
        /// <summary>
        /// Only a changed path starts a load; ImageLoader hands the result to LoadedDeviceImage,
        /// which swaps in a new ImageViewModel and notifies DeviceImageView. LoadDetails also
        /// passes this path as the source image to every video loader.
        /// </summary>
        protected string DeviceImagePath
        {
            get { return this._deviceImagePath; }
            set
            {
                if (this._deviceImagePath == value)
                    return;

                this._deviceImagePath = value;

                ImageLoader.Enqueue(value, img => LoadedDeviceImage(img));
            }
        }

        /// <summary>
        /// Null until the first device image has loaded; each read locates and binds a new view for
        /// the current model.
        /// </summary>
        public UIElement DeviceImageView
        {
            get
            {
                if (this.deviceImage == null)
                    return null;

                var v = ViewLocator.LocateForModel(this.deviceImage, null, null);
                ViewModelBinder.Bind(this.deviceImage, v, null);
                return v;
            }
        }

        private string imagePath;
        private ImageViewModel image;
        /// <summary>
        /// LoadDetails sets this to the row's random main image path; assigning the same path again
        /// does not reload, and the load finishes through LoadedImage.
        /// </summary>
        protected string ImagePath
        {
            get { return this.imagePath; }
            set
            {
                if (this.imagePath == value)
                    return;

                this.imagePath = value;

                ImageLoader.Enqueue(value, img => LoadedImage(img));
            }
        }

        public UIElement ImageView
        {
            get
            {
                if (this.image == null)
                    return null;

                var v = ViewLocator.LocateForModel(this.image, null, null);
                ViewModelBinder.Bind(this.image, v, null);
                return v;
            }
        }

        private ImageVideoView imageVideoView;
        /// <summary>
        /// The located view is cast directly, so the view registered for ImageVideoViewModel must
        /// be an ImageVideoView or the cast throws. Stretching follows stretchVideo from AttachView
        /// and centering is turned off. The view is kept so the setter can delay-dispose it on the
        /// next change.
        /// </summary>
        public UIElement ImageVideoView
        {
            get
            {
                var vm = this.ImageVideoViewModel;
                if (vm == null)
                    return null;

                this.imageVideoView = (ImageVideoView)ViewLocator.LocateForModel(vm, null, null);
                if (this.imageVideoView != null)
                {
                    this.imageVideoView.StretchVideo = this.stretchVideo;
                    this.imageVideoView.CenterVideo = false;
                }

                ViewModelBinder.Bind(vm, this.imageVideoView, null);
                return this.imageVideoView;
            }
        }

        private ImageVideoViewModel imageVideoViewModel;
        /// <summary>
        /// Works like BackgroundViewModel: during disposal an incoming model is delay-disposed and
        /// dropped, the same instance is ignored, and otherwise the old view is delay-disposed and
        /// ImageVideoView is notified so a new view is built.
        /// </summary>
        public ImageVideoViewModel ImageVideoViewModel
        {
            get => this.imageVideoViewModel;
            set
            {
                if (this.disposing)
                {
                    if (value is IDisposable d)
                    {
                        ChildViewModelBase.DelayDispose(d);
                    }

                    return;
                }

                if (this.imageVideoViewModel == value)
                    return;

                ChildViewModelBase.DelayDispose(this.imageVideoView);
                this.imageVideoViewModel = value;
                this.NotifyOfPropertyChange(() => this.ImageVideoView);
            }
        }

        /// <summary>
        /// Notes and Details both read through DetailsViewModel and are re-notified by its setter,
        /// so they are null while no details are loaded.
        /// </summary>
        public string Notes
        {
            get { return this.DetailsViewModel?.Notes; }
        }

        public string Details
        {
            get { return this.DetailsViewModel?.DetailsWithoutNotes; }
        }

        private FilterDetailsViewModel detailsViewModel;
        /// <summary>
        /// The outgoing details model has its video stopped before it is replaced. The four
        /// notifications make the details view and its text be rebuilt from the new model, or
        /// cleared when it is null.
        /// </summary>
        public FilterDetailsViewModel DetailsViewModel
        {
            get { return this.detailsViewModel; }
            protected set
            {
                if (this.detailsViewModel == value)
                    return;

                this.detailsViewModel?.StopVideo();
                this.detailsViewModel = value;
                this.NotifyOfPropertyChange(() => this.DetailsViewModel);
                this.NotifyOfPropertyChange(() => this.DetailsView);
                this.NotifyOfPropertyChange(() => this.Notes);
                this.NotifyOfPropertyChange(() => this.Details);
            }
        }

        private string title;
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        private string titleProperCase;
        public string TitleProperCase
        {
            get { return this.titleProperCase; }
            set { this.titleProperCase = value; }
        }

        /// <summary>
        /// Read from the current theme's BigBox settings on each evaluation. No notification is
        /// raised, so a settings change shows only when the view evaluates it again.
        /// </summary>
        public Visibility TitleVisibility
        {
            get
            {
                if (!(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFiltersListTitle) || string.IsNullOrEmpty(this.Title))
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        private BindableCollection<FilterViewModel> filters;
        /// <summary>
        /// Each Populate call replaces the whole collection; the setter is private, so only
        /// Populate changes it.
        /// </summary>
        public BindableCollection<FilterViewModel> Filters
        {
            get => this.filters;
            private set => this.filters = value;
        }

        private BindableCollection<PropertyChangedBase> index;
        public BindableCollection<PropertyChangedBase> Index
        {
            get => this.index;
            set => this.index = value;
        }

        private PropertyChangedBase selectedIndex;
        public virtual PropertyChangedBase SelectedIndex
        {
            get
            {
                if (this.Index == null)
                    return null;

                // With nothing chosen yet, the getter picks the first index entry and stores it
                // without raising a notification. It returns null only when Index is null or
                // empty.
                if (this.selectedIndex == null && this.Index.Count > 0)
                {
                    this.selectedIndex = this.Index[0];
                    return this.selectedIndex;
                }
                return this.selectedIndex;
            }
            set
            {
                if (this.selectedIndex == value)
                    return;
                this.selectedIndex = value;
                this.NotifyOfPropertyChange(() => this.SelectedIndex);

                if (!(value is MenuItemViewModel item))
                    return;

                // Choosing a MenuItemViewModel entry selects the first filter, in list order,
                // whose SortName compares at or after the entry's Text, ignoring case in the
                // current culture. With filters Asteroids, Batman, Contra and entry text B, Batman
                // is selected. An entry past every name matches nothing and leaves SelectedFilter
                // unchanged.
                foreach (var filter in this.Filters.Where(filter => string.Compare(filter.SortName, item.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                {
                    this.SelectedFilter = filter;
                    return;
                }
            }
        }

        private FilterViewModel selectedFilter;
        public virtual FilterViewModel SelectedFilter
        {
            get
            {
                // The getter has side effects: when nothing is selected and Filters has rows, it
                // picks one, marks navigation as started and loads its details with no delay,
                // without raising SelectedFilter notifications.
                if (this.selectedFilter == null)
                {
                    var filters = this.Filters;
                    if (filters != null && filters.Any())
                    {
                        if (this.filterType == FilterType.Platform)
                        {
                            int indexSelected = 0;
                            // At the root of platform categories the remembered category name is
                            // matched, otherwise the remembered platform name. The loop does not
                            // stop at a match, so the last matching row wins, and with no match
                            // row 0 is used: a saved name matching rows 2 and 5 selects row 5.
                            var platformToSelect = this.UsePlatformCategories && this.SelectedParent == null ? Root.DataManager.GetGlobalBigBoxSettings().LastPlatformCategory : Root.DataManager.GetGlobalBigBoxSettings().LastPlatform;
                            foreach (var filter in this.Filters)
                            {
                                if (filter?.Platform?.Name?.Equals(platformToSelect) == true)
                                    indexSelected = this.Filters.IndexOf(filter);
                            }
                            this.selectedFilter = this.Filters[indexSelected];
                            this.NavigationInProgress = true;
                            this.LoadSelectedDetails(0);
                            return this.selectedFilter;
                        }

                        // For every other filter type the first row is taken.
                        this.selectedFilter = this.Filters[0];
                        this.NavigationInProgress = true;
                        this.LoadSelectedDetails(0);
                        return this.selectedFilter;
                    }
                }
                return this.selectedFilter;
            }

            set
            {
                // A null value is turned into the first filter, so the selection is null only when
                // Filters is null or empty. Assigning the current row returns before any
                // notification or load.
                if (value == null)
                    value = this.Filters?.FirstOrDefault();
                if (this.selectedFilter == value)
                    return;
                this.selectedFilter = value;
                this.NavigationInProgress = true;
                this.NotifyOfPropertyChange(() => this.SelectedFilter);
                this.NotifyOfPropertyChange(() => this.SelectedPlatform);
                // Any change of row forgets which box row last had focus, so the next lone Right
                // press starts in the top row when it has items.
                this.bottomBoxesLastFocus = false;

                // PlatformTitle is the key GetImageType and OnSwitchImageType use to look up the
                // platform. It holds the row's platform name, else the filter name, but is only
                // used when the type is Platform.
                this.PlatformTitle = this.selectedFilter?.Platform?.Name ?? this.selectedFilter?.Name;
                // LedBlinky.GameSelect receives the row name, which is null when Filters was empty
                // and the selection became null.
                LedBlinky.GameSelect(this.selectedFilter?.Name);

                // The 310 ms wait lets a following key press replace the shared token before the
                // earlier thread wakes. Only the row the user stops on goes on to load.
                this.LoadSelectedDetails(310);
            }
        }

        public double BackgroundFade
        {
            // The theme value is divided by 100, so a stored 75 becomes 0.75.
            get { return ((double)Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme).BackgroundFade) / 100.0d; }
        }

        /// <summary>
        /// Unlike the selectors below, this one is not stored in a field, so SetSelectorDirections
        /// never changes its direction.
        /// </summary>
        public virtual TransitionSelector ImageVideoTransitionSelector
        {
            get { return Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().FiltersPlatformVideoTransition); }
        }

        public TransitionSelector BackgroundTransitionSelector
        {
            // Each read stores whatever GetTransitionSelector returns for the current theme
            // setting, replacing the instance SetSelectorDirections adjusts.
            get { return this.backgroundTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().FiltersBackgroundTransition); }
        }
        public TransitionSelector ImageTransitionSelector
        {
            get { return this.imageTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().FiltersImageTransition); }
        }
        public TransitionSelector TopBoxesTransitionSelector
        {
            // The top and bottom rows use the same FiltersBoxesTransition setting but are stored
            // in separate fields, so each row's selector is adjusted on its own.
            get { return this.topBoxesTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().FiltersBoxesTransition); }
        }
        public TransitionSelector BottomBoxesTransitionSelector
        {
            get { return this.bottomBoxesTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().FiltersBoxesTransition); }
        }
        public TransitionSelector DetailsTransitionSelector
        {
            get { return this.detailsTransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().PlatformDetailsTransition); }
        }

        /// <summary>
        /// Null until LoadDetails assigns details; each read locates and binds a new view for the
        /// current model.
        /// </summary>
        public UIElement DetailsView
        {
            get
            {
                var vm = this.DetailsViewModel;
                if (vm == null)
                    return null;

                var v = ViewLocator.LocateForModel(vm, null, null);
                ViewModelBinder.Bind(vm, v, null);
                return v;
            }
        }

        /// <summary>
        /// Both TopBoxesView and TopBoxesViewModel are notified on change. Assigning the same list
        /// does nothing, and the outgoing list is not disposed here; LoadDetails and UnloadDetails
        /// do that.
        /// </summary>
        public ThumbnailListViewModel TopBoxesViewModel
        {
            get { return this.topBoxesViewModel; }
            set
            {
                if (this.topBoxesViewModel == value)
                    return;

                this.topBoxesViewModel = value;
                this.NotifyOfPropertyChange(() => this.TopBoxesView);
                this.NotifyOfPropertyChange(() => this.TopBoxesViewModel);
            }
        }

        public ThumbnailListViewModel BottomBoxesViewModel
        {
            get { return this.bottomBoxesViewModel; }
            set
            {
                if (this.bottomBoxesViewModel == value)
                    return;

                this.bottomBoxesViewModel = value;
                this.NotifyOfPropertyChange(() => this.BottomBoxesView);
                this.NotifyOfPropertyChange(() => this.BottomBoxesViewModel);
            }
        }

        public UIElement TopBoxesView
        {
            get
            {
                // Reading this marks the top row as displayed for OnUp and OnDown even when no
                // list exists yet and null is returned.
                this.usingTopBoxes = true;
                var vm = this.TopBoxesViewModel;
                if (vm == null)
                    return null;

                var v = ViewLocator.LocateForModel(vm, null, null);
                ViewModelBinder.Bind(vm, v, null);
                return v;
            }
        }

        public UIElement BottomBoxesView
        {
            get
            {
                // Same as TopBoxesView: the read itself marks the bottom row as displayed.
                this.usingBottomBoxes = true;
                var vm = this.BottomBoxesViewModel;
                if (vm == null)
                    return null;

                var v = ViewLocator.LocateForModel(vm, null, null);
                ViewModelBinder.Bind(vm, v, null);
                return v;
            }
        }

        /// <summary>
        /// Static, so every filters view shares it: starting a load in any instance invalidates
        /// loads in all others. Guid.Empty stops any load at its next check; UnloadDetails,
        /// StopTimer and OnEscape set it that way.
        /// </summary>
        protected static Guid detailsInstance;
        /// <summary>
        /// A random game from the current row's games, set by every load and cleared by
        /// UnloadDetails.
        /// </summary>
        private Game randomGame;
        public Game RandomGame
        {
            get { return this.randomGame; }
            set
            {
                this.randomGame = value;
                this.NotifyOfPropertyChange(() => this.RandomGame);
            }
        }


        /// <summary>
        /// One-based position of the selection. The first row gives 1, and a selection not in
        /// Filters gives 0 because IndexOf returns -1. Filters must not be null when this is read.
        /// </summary>
        public virtual int SelectedItemIndex
        {
            get { return this.Filters.IndexOf(this.selectedFilter) + 1; }
        }

        /// <summary>
        /// Disposes the two remembered video views at once, then walks the whole visual tree of the
        /// view. Both VideoControl types go to DelayDispose and are released about a second later,
        /// while FlowVideo instances are disposed immediately. Dispose runs this through
        /// Threading.Invoke at Input priority.
        /// </summary>
        protected void DisposeVideo()
        {
            this.imageVideoView?.Dispose();
            this.backgroundView?.Dispose();

            if (this.View is UserControl root)
            {
                // Remove video control
                foreach (var child in ChildViewModelBase.GetAllVisualChildren(root))
                {
                    if (child is Unbroken.ValtaLor.Windows.Controls.VideoControl vc)
                        this.DelayDispose(vc);
                    else if (child is Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl bigBoxVideoControl)
                        this.DelayDispose(bigBoxVideoControl);
                    else if (child is FlowVideo flowVideo)
                        flowVideo.Dispose();
                }
            }
        }

        /// <summary>
        /// Variation of DelayDispose for the Windows.Controls.VideoControl class.
        /// </summary>
        /// <param name="control"></param>
        protected void DelayDispose(Unbroken.ValtaLor.Windows.Controls.VideoControl control)
        {
            if (control == null)
                return;

            // Ignore if dispatcher is null, which is true only after shutdown.
            if (System.Windows.Application.Current?.Dispatcher == null)
                return;

            // The queued work waits 300 ms, mutes the control through Threading.Invoke, waits
            // another 700 ms and then disposes it, so release happens about one second after the
            // call. The dispatcher is checked before each step so nothing is invoked once the
            // application has shut down.
            Threading.Queue(() =>
            {
                Thread.Sleep(300);

                // Ignore if dispatcher is null, which is true only after shutdown.
                if (System.Windows.Application.Current?.Dispatcher == null)
                    return;

                Threading.Invoke(control.Mute);
                Thread.Sleep(700);

                // Ignore if dispatcher is null, which is true only after shutdown.
                if (System.Windows.Application.Current?.Dispatcher == null)
                    return;

                Threading.Invoke(control.Dispose);
            });
        }

        /// <summary>
        /// Extra variation of DelayDispose for the new ValtaLor.Windows.BigBox.Controls.VideoControl class.
        /// </summary>
        /// <param name="control"></param>
        protected void DelayDispose(Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl control)
        {
            if (control == null)
                return;

            // Ignore if dispatcher is null, which is true only after shutdown.
            if (System.Windows.Application.Current?.Dispatcher == null)
                return;

            // Same 300 ms plus 700 ms sequence as the other overload, but the mute and dispose
            // calls are invoked at DispatcherPriority.Input.
            Threading.Queue(() =>
            {
                Thread.Sleep(300);

                // Ignore if dispatcher is null, which is true only after shutdown.
                if (System.Windows.Application.Current?.Dispatcher == null)
                    return;

                Threading.Invoke(control.Mute, DispatcherPriority.Input);
                Thread.Sleep(700);

                // Ignore if dispatcher is null, which is true only after shutdown.
                if (System.Windows.Application.Current?.Dispatcher == null)
                    return;

                Threading.Invoke(control.Dispose, DispatcherPriority.Input);
            });
        }

        /// <summary>
        /// Builds Filters from Root.DataManager for the filter type, passing the current theme's
        /// hidden, broken and missing-media settings to every query so only values with visible
        /// games appear.
        /// </summary>
        public virtual void Populate(bool first = false, bool forceRepopulate = false, bool back = false)
        {
            // The old collection is replaced, not cleared. When first is false, the Filters
            // notification below tells the view to read the new one.
            this.Filters = new BindableCollection<FilterViewModel>();
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            switch (filterType)
            {
                case FilterType.Genre:
                    foreach (string genre in Root.DataManager.GetAllGenres(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                        this.Filters.Add(new FilterViewModel(FilterType.Genre, genre));
                    break;
                case FilterType.Platform:
                    if (!(this.PlaylistsOnly))
                    {
                        // Without categories, the list mixes every visible platform that has games
                        // with the playlists marked IncludeWithPlatforms. They are sorted together
                        // by SortTitleOrTitle and labelled by Name.
                        if (!this.UsePlatformCategories)
                        {
                            var platformFilters = Root.DataManager.Platforms.Values.Cast<Platform>().Where(platform => !platform.HideInBigBox && platform.HasGames(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage)).ToList();
                            platformFilters.AddRange(Root.DataManager.Playlists.Values.Where(p => !p.HideInBigBox && p.IncludeWithPlatforms && p.HasGames(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage)));
                            foreach (var platform in platformFilters.OrderBy(p => p.SortTitleOrTitle).ToList())
                                this.Filters.Add(new FilterViewModel(platform, platform.Name));
                        }
                        else if (this.SelectedParent != null)
                        {
                            // Inside a category, its visible children that have games are listed
                            // by SortTitleOrTitle and labelled by NestedName.
                            foreach (var platform in this.SelectedParent.GetChildren().Cast<Platform>().Where(platform => !platform.HideInBigBox && platform.HasGames(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage)).OrderBy(platform => platform.SortTitleOrTitle).ToList())
                                this.Filters.Add(new FilterViewModel(platform, platform.NestedName));
                        }
                        else
                        {
                            // At the root, the cached category list keeps its own order; only
                            // categories without games are left out.
                            foreach (var platform in App.GetCachedPlatformCategories())
                                if (platform.HasGames(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                                    this.Filters.Add(new FilterViewModel(platform, platform.NestedName));
                        }
                    }
                    else
                    {
                        var playlists = settings.HideAutoGeneratedPlaylistsFromPlaylistsView ? Root.DataManager.Playlists.Values.Where(p => !p.HideInBigBox && p.HasGames(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage) && !(p.IsAutogenerated)).OrderBy(p => p.SortTitleOrTitle).ToList() : Root.DataManager.Playlists.Values.Where(p => !p.HideInBigBox && p.HasGames(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage)).OrderBy(p => p.SortTitleOrTitle).ToList();
                        foreach (var playlist in playlists)
                            this.Filters.Add(new FilterViewModel(playlist, playlist.Name));
                    }

                    break;
                case FilterType.Developer:
                    foreach (string developer in Root.DataManager.GetAllDevelopers(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                        this.Filters.Add(new FilterViewModel(FilterType.Developer, developer));
                    break;
                case FilterType.Publisher:
                    foreach (string publisher in Root.DataManager.GetAllPublishers(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                        this.Filters.Add(new FilterViewModel(FilterType.Publisher, publisher));
                    break;
                case FilterType.Rating:
                    foreach (string rating in Root.DataManager.GetAllRatings(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                        this.Filters.Add(new FilterViewModel(FilterType.Rating, rating));
                    break;
                case FilterType.PlayMode:
                    foreach (string playMode in Root.DataManager.GetAllPlayModes(false, settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                        this.Filters.Add(new FilterViewModel(FilterType.PlayMode, playMode));
                    break;
                case FilterType.Region:
                    foreach (string region in Root.DataManager.GetAllRegions(false, settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                        this.Filters.Add(new FilterViewModel(FilterType.Region, region));
                    break;
                case FilterType.Series:
                    foreach (string series in Root.DataManager.GetAllSeries(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                        this.Filters.Add(new FilterViewModel(FilterType.Series, series));
                    break;
                case FilterType.Status:
                    foreach (string status in Root.DataManager.GetAllStatuses(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                        this.Filters.Add(new FilterViewModel(FilterType.Status, status));
                    break;
                case FilterType.Source:
                    foreach (string source in Root.DataManager.GetAllSources(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage))
                        this.Filters.Add(new FilterViewModel(FilterType.Source, source));
                    break;
                case FilterType.None:
                    throw new InvalidOperationException("FilterType.None is not valid for the filters views.");
            }

            // With first set, the caller handles notification and selection. Otherwise clearing
            // SelectedFilter makes the setter pick the new first row and start its delayed load;
            // the remembered platform used by the getter is not consulted on this path. Filters is
            // then notified, the second assignment of that same row returns early, and Count is
            // notified last.
            if (first == false)
            {
                this.SelectedFilter = null;
                this.NotifyOfPropertyChange(() => this.Filters);
                this.SelectedFilter = this.Filters.Count > 0 ? this.Filters[0] : null;
                this.NotifyOfPropertyChange(() => this.Count);
            }
        }

        /// <summary>
        /// Returns the games for the current selectedFilter as a list. It first applies the theme's
        /// visibility settings, then the per-type match.
        /// </summary>
        private List<Game> GetGames()
        {
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            // The filtering lambdas below read this.selectedFilter when ToList runs at the end of
            // the method, not when they are built.
            IEnumerable<Game> games = Root.DataManager.Games.Values.Cast<Game>().Where(game =>
                (settings.ShowHiddenGames || !game.Hide) &&
                (settings.ShowBrokenGames || !game.Broken) &&
                (!settings.HideGamesMissingVideos || !game.MissingVideo) &&
                (!settings.HideGamesMissingClearLogoImage || !game.MissingClearLogoImage) &&
                (!settings.HideGamesMissingScreenshotImage || !game.MissingScreenshotImage) &&
                (!settings.HideGamesMissingBackgroundImage || !game.MissingBackgroundImage) &&
                (!settings.HideGamesMissingBoxFrontImage || !game.MissingBoxFrontImage));
            switch (this.filterType)
            {
                case FilterType.Genre:
                    // Every type passes the row name with the same marker prefix to a DataManager
                    // check. A game is kept when the check reports it is not filtered out: the
                    // multi-value check is used for list fields, the standard check for single
                    // fields.
                    games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckMultiValue(game.Genres?.ToArray(), "```" + this.selectedFilter.Name));
                    break;
                case FilterType.Platform:
                    // Side effect: ActivePlatform is updated on every call to the selected
                    // platform, or null when the row has none.
                    this.ActivePlatform = this.SelectedPlatform;
                    switch (this.ActivePlatform)
                    {
                        // Categories and playlists replace the base sequence with their own
                        // GetGames results, receiving the same visibility flags instead of using
                        // the filter built above.
                        case PlatformCategory platformCategory:
                            games = platformCategory.GetGames(settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage);
                            break;
                        case Playlist playlist:
                            games = playlist.GetGames(true, settings.ShowHiddenGames, settings.ShowBrokenGames, settings.HideGamesMissingVideos, settings.HideGamesMissingBoxFrontImage, settings.HideGamesMissingScreenshotImage, settings.HideGamesMissingClearLogoImage, settings.HideGamesMissingBackgroundImage);
                            break;
                        default:
                            // A plain platform matches game.Platform against the row's platform
                            // name, or the row name when it has no platform.
                            games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckStandardValue(game.Platform, "```" + (this.selectedFilter.Platform?.Name ?? this.selectedFilter.Name)));
                            break;
                    }
                    break;
                case FilterType.Developer:
                    games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckMultiValue(game.Developers, "```" + this.selectedFilter.Name));
                    break;
                case FilterType.Publisher:
                    games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckMultiValue(game.Publishers, "```" + this.selectedFilter.Name));
                    break;
                case FilterType.Rating:
                    games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckStandardValue(game.Rating, "```" + this.selectedFilter.Name));
                    break;
                case FilterType.PlayMode:
                    games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckMultiValue(game.PlayModes, "```" + this.selectedFilter.Name));
                    break;
                case FilterType.Region:
                    games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckStandardValue(game.Region, "```" + this.selectedFilter.Name));
                    break;
                case FilterType.Series:
                    games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckMultiValue(game.SeriesValues, "```" + this.selectedFilter.Name));
                    break;
                case FilterType.Status:
                    games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckStandardValue(game.Status, "```" + this.selectedFilter.Name));
                    break;
                case FilterType.Source:
                    games = games.Where(game => !Unbroken.ValtaLor.Windows.Data.DataManager.FilteredOutCheckStandardValue(game.Source, "```" + this.selectedFilter.Name));
                    break;
                case FilterType.None:
                    throw new InvalidOperationException("FilterType.None is not valid for the filters views.");
                default:
                    break;
            }

            return games.ToList();
        }

        /// <summary>
        /// Returns an empty list when the theme hides favorite games. Otherwise it returns at most
        /// 20 favorites in SortTitleOrTitle order, each wrapped in a ThumbnailGameViewModel
        /// initialised with imageType; 35 favorites yield the first 20 by sort title.
        /// </summary>
        private BindableCollection<PropertyChangedBase> GetTopBoxes(IEnumerable<Game> games, string imageType)
        {
            BindableCollection<PropertyChangedBase> topBoxesViewModel = new BindableCollection<PropertyChangedBase>();
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            if (!(settings.ShowFavoriteGames))
                return topBoxesViewModel;

            foreach (var game in games
                .Where(game => game.Favorite)
                .OrderBy(game => game.SortTitleOrTitle)
                .Take(20))
            {
                ThumbnailGameViewModel boxViewModel = new ThumbnailGameViewModel(this, settings.GameImageType);
                boxViewModel.Init(game, imageType);
                topBoxesViewModel.Add(boxViewModel);
            }

            return topBoxesViewModel;
        }

        /// <summary>
        /// Returns at most 10 games, most recently played first. A null LastPlayedDate counts as
        /// DateTime.MinValue, so never-played games sort last, and ties, including all never-played
        /// games, are ordered by newest DateAdded. Empty when the theme hides recent games.
        /// </summary>
        private BindableCollection<PropertyChangedBase> GetBottomBoxes(IEnumerable<Game> games, string imageType)
        {
            BindableCollection<PropertyChangedBase> bottomBoxesViewModel = new BindableCollection<PropertyChangedBase>();
            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            if (!settings.ShowRecentGames)
                return bottomBoxesViewModel;

            foreach (var game in games
                .OrderByDescending(game => game?.LastPlayedDate ?? DateTime.MinValue)
                .ThenByDescending(game => game.DateAdded)
                .Take(10))
            {
                ThumbnailGameViewModel boxViewModel = new ThumbnailGameViewModel(this, settings.GameImageType);
                boxViewModel.Init(game, imageType);
                bottomBoxesViewModel.Add(boxViewModel);
            }

            return bottomBoxesViewModel;
        }

        /// <summary>
        /// Runs one details load for the token instance. It returns early, setting
        /// detailsLoadAborted, when the token has moved on, nothing is selected, or this is not the
        /// main view model's NonPopupActiveViewModel. The token is checked again after every costly
        /// step, so a newer selection stops older work part way.
        /// </summary>
        protected virtual void LoadDetails(Guid instance)
        {
            // Read once at the start; it later decides whether the Attract loaders are used
            // instead of the normal video loaders.
            bool mainActive = State.MainWindowActive;

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            var filter = this.selectedFilter;
            if (filter == null)
            {
                this.detailsLoadAborted = true;
                return;
            }
            if (App.MainViewModel.NonPopupActiveViewModel != this)
            {
                this.detailsLoadAborted = true;
                return;
            }

            // The flag is cleared only after the cheap checks pass. Until then, RefreshIfNeeded
            // still sees the earlier refusal as an aborted load.
            this.detailsLoadAborted = false;
            Culture.ApplySavedCulture();
            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            var games = this.GetGames();

            // Ordering by a new Guid per game shuffles the list, so RandomGame is a random member,
            // or null for an empty list.
            this.RandomGame = games?.OrderBy(g => Guid.NewGuid()).FirstOrDefault();

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }
            this.GamesCount = games?.Count ?? 0;

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }
            // The image type is taken before the boxes are built because every box is initialised
            // with it.
            var imageType = this.GetImageType();
            var settings = Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme);

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            var topBoxes = GetTopBoxes(games, imageType);
            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }
            var bottomBoxes = GetBottomBoxes(games, imageType);
            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            FilterDetailsViewModel viewModel = null;
            bool isSameBoxFrontPath;
            string boxFrontPath, randomBackgroundImage;

            // The background image is chosen from the loaded games, and the main image comes from
            // the row itself.
            randomBackgroundImage = filter.GetRandomBackgroundImagePath(games);

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            boxFrontPath = filter.GetRandomMainImagePath();

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            // Platform rows build details from their Platform object; every other type builds them
            // from the filter type and the row name.
            viewModel = this.filterType != FilterType.Platform ? new FilterDetailsViewModel(this.filterType, filter.Name, games) : new FilterDetailsViewModel(filter.Platform, games);

            // The previous pair is disposed before the new one is built. TopBoxesViewModel and
            // BottomBoxesViewModel keep their references until they are reassigned further down.
            this.top?.Dispose();
            this.bottom?.Dispose();

            this.top = null;
            this.bottom = null;
            // With both favorites and recent games, favorites go on top and recent below. With
            // only one kind, that kind goes into the bottom slot under its own label and top stays
            // null. With neither, both are null.
            if (topBoxes.Count > 0 && bottomBoxes.Count > 0)
            {
                this.top = new ThumbnailListViewModel(Strings.LabelFavorites, topBoxes, true);
                this.bottom = new ThumbnailListViewModel(Strings.LabelRecent, bottomBoxes, true);
            }
            else if (topBoxes.Count <= 0 && bottomBoxes.Count > 0)
                this.bottom = new ThumbnailListViewModel(Strings.LabelRecent, bottomBoxes, true);
            else if (topBoxes.Count > 0)
                this.bottom = new ThumbnailListViewModel(Strings.LabelFavorites, topBoxes, true);

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            var platform = filter.Platform;
            // For non-platform rows, platform is null, so the video path is null as well.
            var platformVideoPath = platform?.GetPlatformVideoPath(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().PlatformsUseRandomGameVideos, true);

            // Compares the newly found video path with the one from the previous load. Two nulls
            // also compare equal, but the skip branches below also require a non-null path, so
            // that case never skips.
            isSameBoxFrontPath = this.newPlatformBackgroundVideoPath == platformVideoPath;
            this.newPlatformBackgroundVideoPath = platformVideoPath;

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            // The image, details and both box rows are published in this order, with a token check
            // between each, so a superseded load stops before publishing the later ones.
            this.ImagePath = boxFrontPath;
            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }
            this.DetailsViewModel = viewModel;
            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }
            this.TopBoxesViewModel = this.top;
            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }
            this.BottomBoxesViewModel = this.bottom;
            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            // The still background image is loaded only when background videos are off or there is
            // no video path; otherwise the background comes from the video loaders below.
            if (!settings.PlatformsUseBackgroundVideos || string.IsNullOrWhiteSpace(this.newPlatformBackgroundVideoPath))
                ImageLoader.Enqueue(randomBackgroundImage, img => LoadedBackgroundImage(img));

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }
            // With background videos off, video goes into ImageVideoViewModel. When the main
            // window is inactive or this is not the ActiveViewModel, the Attract loaders show the
            // image with no video path. When the path is unchanged and a model already exists,
            // nothing is reloaded. Otherwise VideoPlaybackEngine picks between the
            // create-then-Init loader and the constructor loader.
            if (!settings.PlatformsUseBackgroundVideos)
            {
                if (!mainActive || App.MainViewModel.ActiveViewModel != this)
                {
                    if (Root.DataManager.GetGlobalBigBoxSettings().VideoPlaybackEngine == "VLC")
                        ImageLoader.Enqueue(this.DeviceImagePath, img => LoadedImageLoadVideoVLCAttract(img));
                    else
                        ImageLoader.Enqueue(this.DeviceImagePath, img => LoadedImageLoadVideoAttract(img));
                }
                else if (isSameBoxFrontPath && this.ImageVideoViewModel != null && this.newPlatformBackgroundVideoPath != null)
                {
                    // This stops the video from redrawing when moving from, e.g., Genres to Developers, and the developer has the same image as the genre.
                }
                else if (Root.DataManager.GetGlobalBigBoxSettings().VideoPlaybackEngine == "VLC")
                    ImageLoader.Enqueue(this.DeviceImagePath, img => LoadedImageLoadVideoVLC(img));
                else
                    ImageLoader.Enqueue(this.DeviceImagePath, img => LoadedImageLoadVideo(img));
            }
            else
            {
                // Same choice as above when background videos are on, but the result goes into
                // BackgroundViewModel.
                if (!mainActive || App.MainViewModel.ActiveViewModel != this)
                {
                    if (Root.DataManager.GetGlobalBigBoxSettings().VideoPlaybackEngine == "VLC")
                        ImageLoader.Enqueue(this.DeviceImagePath, img => LoadedBackgroundVideoVLCAttract(img));
                    else
                        ImageLoader.Enqueue(this.DeviceImagePath, img => LoadedBackgroundVideoAttract(img));
                }
                else if (isSameBoxFrontPath && this.BackgroundViewModel != null && this.newPlatformBackgroundVideoPath != null)
                {
                    // This stops the background video from redrawing when moving from, e.g., Genres to Developers, and the developer has the same image as the genre.
                }
                else if (Root.DataManager.GetGlobalBigBoxSettings().VideoPlaybackEngine == "VLC")
                    ImageLoader.Enqueue(this.DeviceImagePath, img => LoadedBackgroundVideoVLC(img));
                else
                    ImageLoader.Enqueue(this.DeviceImagePath, img => LoadedBackgroundVideo(img));
            }

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }

            // Only platform rows are sent to the marquee. Plugins are told about every selection,
            // with the filter type, row name and its platform.
            if (platform != null)
                App.MarqueeViewModel?.SelectPlatform(platform);

            this.OnPluginSelectionChanged(this.filterType, filter.Name, filter.Platform, null);

            if (FiltersViewModelBase.detailsInstance != instance)
            {
                this.detailsLoadAborted = true;
                return;
            }
            // IsLoaded becomes true only after every step finished under a current token.
            this.IsLoaded = true;
            if (this.escapeDelayed)
            {
                // User hit Back quickly on the platform categories
                this.escapeDelayed = false;
                // The replay goes through the dispatcher at Input priority instead of running on
                // the loading thread.
                Threading.InvokeFunc(() => this.OnEscape(false), DispatcherPriority.Input);
            }
            if (this.enterDelayed)
            {
                // User hit Enter quickly on the platform categories
                this.enterDelayed = false;
                Threading.InvokeFunc(this.OnEnter, DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Cancels any load by clearing the shared token, then releases everything a load produced.
        /// </summary>
        public virtual void UnloadDetails()
        {
            FiltersViewModelBase.detailsInstance = Guid.Empty;
            this.RandomGame = null; // making this null stops it from continuing to play sounds
            this.newPlatformBackgroundVideoPath = null;
            this.top?.Dispose();
            this.bottom?.Dispose();
            this.top = null;
            this.bottom = null;
            // The background may be a still BackgroundViewModel or a video model, so both casts
            // are tried. The field is cleared directly, bypassing the setter, so BackgroundView is
            // not notified.
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
            this.backgroundViewModel = null;
            ChildViewModelBase.DelayDispose(this.TopBoxesViewModel);
            ChildViewModelBase.DelayDispose(this.BottomBoxesViewModel);

            // The rows are delay-disposed first and then cleared through their setters, which
            // notify the views but do not dispose.
            this.TopBoxesViewModel = null;
            this.BottomBoxesViewModel = null;

            ChildViewModelBase.DelayDispose(this.ImageVideoViewModel);
            this.ImageVideoViewModel = null;

            this.DetailsViewModel = null; // This disposes it as well
        }
        /// <summary>
        /// Affects only selectors that are ForwardBackwardTransitionSelector and were stored by
        /// their getters. OnDown passes true and OnUp false before moving.
        /// </summary>
        protected void SetSelectorDirections(bool forward)
        {
            if (this.imageTransitionSelector is ForwardBackwardTransitionSelector fbImageTransitionSelector)
                fbImageTransitionSelector.Forward = forward;
            if (this.backgroundTransitionSelector is ForwardBackwardTransitionSelector fbBackgroundTransitionSelector)
                fbBackgroundTransitionSelector.Forward = forward;
            if (this.topBoxesTransitionSelector is ForwardBackwardTransitionSelector fbTopBoxesTransitionSelector)
                fbTopBoxesTransitionSelector.Forward = forward;
            if (this.bottomBoxesTransitionSelector is ForwardBackwardTransitionSelector fbBottomBoxesTransitionSelector)
                fbBottomBoxesTransitionSelector.Forward = forward;
            if (this.detailsTransitionSelector is ForwardBackwardTransitionSelector fbImageDetailsTransitionSelector)
                fbImageDetailsTransitionSelector.Forward = forward;
        }

        /// <summary>
        /// Reapplies the current image type to every box in both rows, then resumes the background
        /// and image videos.
        /// </summary>
        public void RefreshGameImages()
        {
            this.RegisterImageTypeGroup(this.GetImageType());

            (this.BackgroundViewModel as ImageVideoViewModel)?.ResumeVideo();
            this.ImageVideoViewModel?.ResumeVideo();
        }

        /// <summary>
        /// Every item in a non-null row is cast to ThumbnailGameViewModel, so the rows must hold
        /// only that type, as GetTopBoxes and GetBottomBoxes build them.
        /// </summary>
        private void RegisterImageTypeGroup(string imageType)
        {
            if (this.TopBoxesViewModel != null)
                foreach (var game in this.TopBoxesViewModel.Items)
                    ((ThumbnailGameViewModel)game).ImageGroup = imageType;
            if (this.BottomBoxesViewModel != null)
                foreach (var game in this.BottomBoxesViewModel.Items)
                    ((ThumbnailGameViewModel)game).ImageGroup = imageType;
        }

        /// <summary>
        /// Resumes video and refreshes PreviousPage from the main view model on activation;
        /// OnDeactivated pauses video. AttachView sets PreviousPage as well.
        /// </summary>
        public override void OnActivated()
        {
            this.ResumeVideo();
            this.PreviousPage = App.MainViewModel.PreviousViewModelTitle;
        }

        public override void OnDeactivated()
        {
            this.PauseVideo();
        }

        /// <summary>
        /// Pauses the view-model videos directly, then the video controls inside the view through
        /// Threading.Invoke at Input priority. Start and end are logged.
        /// </summary>
        public void PauseVideo()
        {
            Root.Logging?.PublishInfo("FiltersViewModelBase.PauseVideo Started");
            (this.BackgroundViewModel as ImageVideoViewModel)?.PauseVideo();
            this.ImageVideoViewModel?.PauseVideo();
            Threading.Invoke(this.PauseVideoControls, DispatcherPriority.Input);
            Root.Logging?.PublishInfo("FiltersViewModelBase.PauseVideo Completed");
        }

        public void ResumeVideo()
        {
            (this.BackgroundViewModel as ImageVideoViewModel)?.ResumeVideo();
            this.ImageVideoViewModel?.ResumeVideo();
            Threading.Invoke(this.ResumeVideoControls, DispatcherPriority.Input);
        }

        /// <summary>
        /// Does nothing when the view is not a UserControl. Both VideoControl types are paused, and
        /// FlowVideo uses StopPlay, which ResumeVideoControls matches with ResumePlay.
        /// </summary>
        private void PauseVideoControls()
        {
            if (!(this.View is UserControl root))
                return;

            foreach (var videoControl in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(root))
                videoControl.PauseVideo();
            foreach (var videoControl in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl>(root))
                videoControl.PauseVideo();
            foreach (var flowVideo in ChildViewModelBase.FindVisualChildren<FlowVideo>(root))
                flowVideo.StopPlay();
        }

        private void ResumeVideoControls()
        {
            if (!(this.View is UserControl root))
                return;

            foreach (var videoControl in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.Controls.VideoControl>(root))
                videoControl.ResumeVideo();
            foreach (var videoControl in ChildViewModelBase.FindVisualChildren<Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl>(root))
                videoControl.ResumeVideo();
            foreach (var flowVideo in ChildViewModelBase.FindVisualChildren<FlowVideo>(root))
                flowVideo.ResumePlay();
        }

        /// <summary>
        /// For a platform row, the platform's own non-empty ImageType is used. An unknown title, an
        /// empty value or any other filter type falls back to the global GameImageType.
        /// </summary>
        protected string GetImageType()
        {
            var settings = Root.DataManager.GetGlobalBigBoxSettings();
            if (this.FilterType == FilterType.Platform && this.PlatformTitle != null)
            {
                if (!Root.DataManager.Platforms.TryGetValue(this.PlatformTitle, out Unbroken.ValtaLor.Data.PlatformBase platform))
                    return settings.GameImageType;
                if (!string.IsNullOrEmpty(platform.ImageType))
                    return platform.ImageType;
                else
                    return settings.GameImageType;
            }
            else
                return settings.GameImageType;
        }

        /// <summary>
        /// Clearing the shared token stops pending or running loads in every filters view, not just
        /// this one.
        /// </summary>
        public void StopTimer()
        {
            FiltersViewModelBase.detailsInstance = Guid.Empty; // Stops the loading timer.
        }

        /// <summary>
        /// Runs once, and only for disposing true. The flag is set first so the video and
        /// background setters reject models from loads still finishing. Videos are disposed on the
        /// dispatcher before the view models and images, view children are cleared, the view
        /// reference is dropped, and NondisposedCount is decremented last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposing || !disposing)
                return;

            this.disposing = true;
            base.Dispose(disposing);
            Threading.Invoke(this.DisposeVideo, DispatcherPriority.Input);
            (this.BackgroundViewModel as BackgroundViewModel)?.Dispose();
            (this.BackgroundViewModel as ImageVideoViewModel)?.Dispose();
            this.imageVideoViewModel?.Dispose();
            this.image?.Dispose();
            this.deviceImage?.Dispose();
            this.top?.Dispose();
            this.bottom?.Dispose();
            Threading.Invoke(this.ClearViewChildren, DispatcherPriority.Input);
            this.View = null;
            GarbageCollection.Process();
            FiltersViewModelBase.NondisposedCount--;
        }

        /// <summary>
        /// Video controls are skipped because DisposeVideo has already handed them to DelayDispose.
        /// Image controls lose their Source, and any other disposable element is disposed.
        /// </summary>
        private void ClearViewChildren()
        {
            if (!(this.View is FrameworkElement root))
                return;

            foreach (var child in ChildViewModelBase.GetAllVisualChildren(root))
            {
                if (child is Unbroken.ValtaLor.Windows.Controls.VideoControl || child is Unbroken.ValtaLor.Windows.BigBox.Controls.VideoControl)
                    continue;

                if (child is System.Windows.Controls.Image imageControl)
                    imageControl.Source = null;
                else if (child is IDisposable disposable)
                    disposable.Dispose();
            }
        }

        /// <summary>
        /// View must be a UserControl or null, since it is cast directly.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            this.PreviousPage = App.MainViewModel.PreviousViewModelTitle;

            if (!(((UserControl)this.View)?.Content is FrameworkElement content))
                return;

            // stretchVideo is only ever set to true here, when any TransitionPresenter in the
            // content shows video with stretching. ImageVideoView reads it when it builds the
            // view.
            foreach (var presenter in ChildViewModelBase.FindVisualChildren<TransitionPresenter>(content))
            {
                if (presenter.IsContentVideo && presenter.StretchVideo)
                    this.stretchVideo = true;
            }
        }

        /// <summary>
		/// Loads the selected details (box images, etc.) with a slight delay that can be cancelled.
		/// </summary>
        protected void LoadSelectedDetails(int millisecondsDelay)
        {
            this.IsLoaded = false;
            // A fresh token replaces the shared one, which alone cancels any earlier pending or
            // running load.
            var guid = Guid.NewGuid();
            FiltersViewModelBase.detailsInstance = guid;
            // With no delay, navigation ends at once and LoadDetails is queued through
            // Threading.Queue. Otherwise a new thread sleeps, gives up if another call replaced
            // the token meanwhile, and runs LoadDetails itself. Three presses 100 ms apart with a
            // 310 ms delay leave only the third thread to load, at about 510 ms.
            if (millisecondsDelay <= 0)
            {
                NavigationInProgress = false;
                Threading.Queue(() => LoadDetails(guid));
                return;
            }

            new Thread(() =>
            {
                Thread.Sleep(millisecondsDelay);
                if (FiltersViewModelBase.detailsInstance != guid)
                    return;
                NavigationInProgress = false;
                LoadDetails(guid);
            }).Start();
        }

        /// <summary>
        /// Unlike RefreshFilter, this does not set NavigationInProgress to true first, so
        /// NavigationStartedCounter does not change.
        /// </summary>
        public void ReloadDetails(int msDelay = 0)
        {
            this.LoadSelectedDetails(msDelay);
        }

        /// <summary>
        /// Clears both row selections, returning focus to the filter list; a row with nothing
        /// selected is left untouched.
        /// </summary>
        public void DeselectTopAndBottomBoxes()
        {
            if (this.topBoxesViewModel?.SelectedItem != null)
                this.topBoxesViewModel.SelectedItem = null;

            if (this.bottomBoxesViewModel?.SelectedItem != null)
                this.bottomBoxesViewModel.SelectedItem = null;
        }

        /// <summary>
        /// ImageLoader callback: the old image model is delay-disposed before the new one replaces
        /// it, and DeviceImageView is re-notified. LoadedImage below does the same for the main
        /// image.
        /// </summary>
        private void LoadedDeviceImage(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.deviceImage);
            this.deviceImage = new ImageViewModel(img);
            this.NotifyOfPropertyChange(() => this.DeviceImageView);
        }

        private void LoadedImage(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.image);
            this.image = new ImageViewModel(img);
            this.NotifyOfPropertyChange(() => this.ImageView);
        }

        /// <summary>
        /// The current background may be either kind, so both casts are tried and only the matching
        /// one is disposed before the still background is assigned.
        /// </summary>
        private void LoadedBackgroundImage(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
            this.BackgroundViewModel = new BackgroundViewModel(img);
        }

        /// <summary>
        /// Attract loaders pass a null video path, so only the still image is shown.
        /// </summary>
        private void LoadedImageLoadVideoAttract(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.ImageVideoViewModel);
            this.ImageVideoViewModel = new ImageVideoViewModel(img, null, false);
        }

        /// <summary>
        /// For this engine the model is created empty, published through the property, and only
        /// then given the image and path by Init. The other loaders pass both to the constructor.
        /// </summary>
        private void LoadedImageLoadVideoVLCAttract(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.ImageVideoViewModel);
            var viewModel = new ImageVideoViewModel(false);
            this.ImageVideoViewModel = viewModel;
            viewModel.Init(img, null);
        }

        /// <summary>
        /// The video path is read from the field when the callback runs, so it is the path found by
        /// the most recent LoadDetails.
        /// </summary>
        private void LoadedImageLoadVideo(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.ImageVideoViewModel);
            this.ImageVideoViewModel = new ImageVideoViewModel(img, this.newPlatformBackgroundVideoPath, false);
        }

        private void LoadedImageLoadVideoVLC(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.ImageVideoViewModel);
            var viewModel = new ImageVideoViewModel(false);
            this.ImageVideoViewModel = viewModel;
            viewModel.Init(img, this.newPlatformBackgroundVideoPath);
        }

        /// <summary>
        /// The background loaders below mirror the image loaders: both possible old backgrounds are
        /// delay-disposed, then BackgroundViewModel receives the new video model.
        /// </summary>
        private void LoadedBackgroundVideoAttract(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
            this.BackgroundViewModel = new ImageVideoViewModel(img, null, false);
        }

        private void LoadedBackgroundVideoVLCAttract(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
            var viewModel = new ImageVideoViewModel(false);
            this.BackgroundViewModel = viewModel;
            viewModel.Init(img, null);
        }

        private void LoadedBackgroundVideo(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
            this.BackgroundViewModel = new ImageVideoViewModel(img, this.newPlatformBackgroundVideoPath, false);
        }

        private void LoadedBackgroundVideoVLC(ImageSource img)
        {
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
            ChildViewModelBase.DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
            var viewModel = new ImageVideoViewModel(false);
            this.BackgroundViewModel = viewModel;
            viewModel.Init(img, this.newPlatformBackgroundVideoPath);
        }

        /// <summary>
        /// Handled in this order: close the index, step up one category level, or leave for the
        /// system view. Each step that acts returns true.
        /// </summary>
        public override bool OnEscape(bool held)
        {
            if (IndexActive)
            {
                IndexActive = false;
                return true;
            }

            // Stepping up cancels loads, saves the current child for this parent, pops the
            // previous parent (null when the stack is empty) and repopulates.
            if (UsePlatformCategories && SelectedParent != null)
            {
                FiltersViewModelBase.detailsInstance = Guid.Empty;
                this.SaveLastSelectedChild();
                this.SelectedParent = this.parentHistory.Count > 0 ? this.parentHistory.Pop() : null;
                Populate(false, true, back: true);

                var settingsB = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
                // Music restarts without a category or playlist, whereas OnEnter passes the new
                // parent when stepping down.
                Music.StartBackgroundMusic(settingsB.ShuffleBackgroundMusic, (int)(settingsB.VolumeBackgroundMusic * settingsB.GetMasterVolume(false)), settingsB.UsePlatformPlaylistCategorySpecificBackgroundMusic, null, null);
                return true;
            }

            // When leaving requires a held press, a short press returns false and does nothing
            // else.
            if (!held && (Root.DataManager.GetGlobalBigBoxSettings()?.RequireHoldToBackToSystem ?? false))
                return false;

            FiltersViewModelBase.detailsInstance = Guid.Empty;
            // At the root of categories the position is not saved on leaving; in plain platform
            // lists it is.
            if (!UsePlatformCategories)
                this.SaveLastSelectedChild();
            Music.StopAndResumeBackground();
            PauseVideo();
            App.MainViewModel.ShowSystem(false);
            return true;
        }

        protected bool bottomBoxesLastFocus;

        /// <summary>
        /// First releases a selected top box. From the bottom row it jumps into the top row at the
        /// same column when that row is displayed and has items. Otherwise it moves the index or
        /// the filter list.
        /// </summary>
        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            this.SetSelectorDirections(false);
            // Releasing a top box does not return, so the same press also moves the filter list or
            // index up.
            if (this.topBoxesViewModel?.SelectedBox != null && onlyUpPressed)
            {
                this.topBoxesViewModel.SelectedItem = null;
                LedBlinky.ListChange(this.LedBlinkyListName);
            }
            if (this.bottomBoxesViewModel?.SelectedBox != null)
            {
                if (this.usingTopBoxes && this.topBoxesViewModel != null && this.topBoxesViewModel.Items.Count > 0)
                {
                    if (onlyUpPressed)
                    {
                        // The column is kept when the top row is long enough, otherwise clamped to
                        // its last item: bottom column 7 with 3 top items selects item 2.
                        var indexOverthere = this.bottomBoxesViewModel.Items.IndexOf(this.bottomBoxesViewModel.SelectedBox);
                        this.bottomBoxesViewModel.SelectedItem = null;
                        this.topBoxesViewModel.SelectedItem = this.topBoxesViewModel.Items[this.topBoxesViewModel.Items.Count > indexOverthere ? indexOverthere : this.topBoxesViewModel.Items.Count - 1];
                        var game = this.topBoxesViewModel?.SelectedBox?.Game;
                        if (game != null)
                        {
                            LedBlinky.ListChange(game.Platform);
                            LedBlinky.GameSelect(game);
                        }
                        this.bottomBoxesLastFocus = false;
                        return true;
                    }
                    // Without a lone Up press nothing moves, and false is returned while the
                    // bottom row keeps its selection.
                    return false;
                }
                else if (onlyUpPressed)
                {
                    this.bottomBoxesViewModel.SelectedItem = null;
                    LedBlinky.ListChange(this.LedBlinkyListName);
                }
            }
            if (IndexActive)
            {
                // The index wraps: from the first entry a short press goes to the last, and a held
                // press returns false.
                if (Index.IndexOf(SelectedIndex) > 0)
                {
                    SelectedIndex = Index[Index.IndexOf(SelectedIndex) - 1];
                }
                else if (!held)
                {
                    SelectedIndex = Index[Index.Count - 1];
                }
                else
                    return false;
                return true;
            }

            // With 5 filters, Up from row 3 selects row 2. From row 0 a short press selects row 4,
            // while a held press stops and returns false. NavigationDirection is set before
            // SelectedFilter, so it is already current when the new load starts.
            if (Filters.IndexOf(SelectedFilter) > 0)
            {
                this.NavigationDirection = new Point(0, 1);
                SelectedFilter = Filters[Filters.IndexOf(SelectedFilter) - 1];
            }
            else
            {
                if (!held && Filters.Count > 0)
                {
                    this.NavigationDirection = new Point(0, 1);
                    SelectedFilter = Filters[Filters.Count - 1];
                }
                else
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Mirror of OnUp: first releases a selected bottom box, then can move from the top row
        /// into the bottom row, and otherwise moves the filter list or index down.
        /// </summary>
        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            this.SetSelectorDirections(true);
            if (this.bottomBoxesViewModel?.SelectedBox != null && onlyDownPressed)
            {
                this.bottomBoxesViewModel.SelectedItem = null;
                LedBlinky.ListChange(this.LedBlinkyListName);
            }
            if (this.topBoxesViewModel?.SelectedBox != null)
            {
                if (this.usingBottomBoxes && this.bottomBoxesViewModel != null && this.bottomBoxesViewModel.Items.Count > 0)
                {
                    // A top box moves into the bottom row only on a lone Down press. The column is
                    // clamped the same way as in OnUp, and the bottom row is recorded as last
                    // focused.
                    if (!onlyDownPressed) return false;
                    var indexOverthere = this.topBoxesViewModel.Items.IndexOf(this.topBoxesViewModel.SelectedBox);
                    this.topBoxesViewModel.SelectedItem = null;
                    this.bottomBoxesViewModel.SelectedItem = this.bottomBoxesViewModel.Items[this.bottomBoxesViewModel.Items.Count > indexOverthere ? indexOverthere : this.bottomBoxesViewModel.Items.Count - 1];
                    var game = this.bottomBoxesViewModel?.SelectedBox?.Game;
                    if (game != null)
                    {
                        LedBlinky.ListChange(game.Platform);
                        LedBlinky.GameSelect(game);
                    }
                    this.bottomBoxesLastFocus = true;
                    return true;
                }
                else if (onlyDownPressed)
                {
                    this.topBoxesViewModel.SelectedItem = null;
                    LedBlinky.ListChange(this.LedBlinkyListName);
                }
            }
            // The filter list moves with direction (0, -1) and wraps from the last row to row 0 on
            // a short press; the index wraps the same way.
            if (!IndexActive)
            {
                if (Filters.IndexOf(SelectedFilter) < Filters.Count - 1)
                {
                    this.NavigationDirection = new Point(0, -1);
                    SelectedFilter = Filters[Filters.IndexOf(SelectedFilter) + 1];
                }
                else
                {
                    if (!held && Filters.Count > 0)
                    {
                        this.NavigationDirection = new Point(0, -1);
                        SelectedFilter = Filters[0];
                    }
                    else
                        return false;
                }
                return true;
            }
            else
            {
                int selectedIndex = this.Index.IndexOf(this.SelectedIndex);
                if (selectedIndex < this.Index.Count - 1)
                {
                    SelectedIndex = this.Index[selectedIndex + 1];
                }
                else
                {
                    if (!held && this.Index.Count > 0)
                        SelectedIndex = this.Index[0];
                    else
                        return false;
                }
                return true;
            }
        }

        public abstract void OnMoveNext(bool held);
        public abstract void OnMovePrevious(bool held);

        /// <summary>
        /// A selected box moves one left in its row. At the first box, a short press hands focus
        /// back to the list, while a held press stops there and returns false. Each branch records
        /// which row was last used so OnRight can return to it.
        /// </summary>
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            if (this.topBoxesViewModel?.SelectedBox != null)
            {
                var indexOverthere = this.topBoxesViewModel.Items.IndexOf(this.topBoxesViewModel.SelectedBox);
                if (indexOverthere <= 0)
                {
                    if (held)
                    {
                        this.bottomBoxesLastFocus = false;
                        return false;
                    }
                    this.topBoxesViewModel.SelectedItem = null;
                    LedBlinky.ListChange(this.LedBlinkyListName);
                }
                else
                {
                    this.topBoxesViewModel.SelectedItem = this.topBoxesViewModel.Items[indexOverthere - 1];
                    var game = this.topBoxesViewModel?.SelectedBox?.Game;
                    if (game != null)
                    {
                        LedBlinky.ListChange(game.Platform);
                        LedBlinky.GameSelect(game);
                    }
                }
                this.bottomBoxesLastFocus = false;
                return true;
            }
            else if (this.bottomBoxesViewModel?.SelectedBox != null)
            {
                var indexOverthere = this.bottomBoxesViewModel.Items.IndexOf(this.bottomBoxesViewModel.SelectedBox);
                if (indexOverthere <= 0)
                {
                    if (held)
                    {
                        this.bottomBoxesLastFocus = true;
                        return false;
                    }
                    this.bottomBoxesViewModel.SelectedItem = null;
                    LedBlinky.ListChange(this.LedBlinkyListName);
                }
                else
                {
                    this.bottomBoxesViewModel.SelectedItem = this.bottomBoxesViewModel.Items[indexOverthere - 1];
                    var game = this.bottomBoxesViewModel?.SelectedBox?.Game;
                    if (game != null)
                    {
                        LedBlinky.ListChange(game.Platform);
                        LedBlinky.GameSelect(game);
                    }
                }
                this.bottomBoxesLastFocus = true;
                return true;
            }
            else if (onlyLeftPressed && this.indexEnabled && !IndexActive)
            {
                this.IndexActive = true;
                return true;
            }

            return false;
        }
        /// <summary>
        /// With the index closed and no box selected, a lone Right press enters the row recorded by
        /// bottomBoxesLastFocus at its first item, falling back to whichever row has items. A
        /// selected box moves one right and returns false at the end of its row. With the index
        /// open, a lone Right press closes it.
        /// </summary>
        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (!this.IndexActive)
            {
                if (this.topBoxesViewModel?.SelectedBox == null)
                {
                    if (this.bottomBoxesViewModel?.SelectedBox == null)
                    {
                        if (onlyRightPressed)
                        {
                            if (this.bottomBoxesLastFocus && this.bottomBoxesViewModel != null && this.bottomBoxesViewModel.Items.Count > 0)
                            {
                                this.bottomBoxesViewModel.SelectedItem = this.bottomBoxesViewModel.Items[0];
                                var game = this.bottomBoxesViewModel.SelectedBox?.Game;
                                if (game != null)
                                {
                                    LedBlinky.ListChange(game.Platform);
                                    LedBlinky.GameSelect(game);
                                }
                                return true;
                            }
                            else if (!this.bottomBoxesLastFocus && this.topBoxesViewModel != null && this.topBoxesViewModel.Items.Count > 0)
                            {
                                this.topBoxesViewModel.SelectedItem = this.topBoxesViewModel.Items[0];
                                var game = this.topBoxesViewModel?.SelectedBox?.Game;
                                if (game != null)
                                {
                                    LedBlinky.ListChange(game.Platform);
                                    LedBlinky.GameSelect(game);
                                }
                                return true;
                            }
                            else if (this.topBoxesViewModel != null && this.topBoxesViewModel.Items.Count > 0)
                            {
                                this.topBoxesViewModel.SelectedItem = this.topBoxesViewModel.Items[0];
                                var game = this.topBoxesViewModel.SelectedBox?.Game;
                                if (game != null)
                                {
                                    LedBlinky.ListChange(game.Platform);
                                    LedBlinky.GameSelect(game);
                                }
                                return true;
                            }
                            else if (this.bottomBoxesViewModel != null && this.bottomBoxesViewModel.Items.Count > 0)
                            {
                                this.bottomBoxesViewModel.SelectedItem = this.bottomBoxesViewModel.Items[0];
                                var game = this.bottomBoxesViewModel.SelectedBox?.Game;
                                if (game != null)
                                {
                                    LedBlinky.ListChange(game.Platform);
                                    LedBlinky.GameSelect(game);
                                }
                                return true;
                            }
                        }
                        return false;
                    }
                    // Moving right at the last box leaves the selection where it is and returns
                    // false; the row is still recorded as last focused.
                    var indexOverthere = this.bottomBoxesViewModel.Items.IndexOf(this.bottomBoxesViewModel.SelectedBox);
                    if (indexOverthere < this.bottomBoxesViewModel.Items.Count - 1)
                    {
                        this.bottomBoxesViewModel.SelectedItem = this.bottomBoxesViewModel.Items[indexOverthere + 1];
                        var game = this.bottomBoxesViewModel?.SelectedBox?.Game;
                        if (game != null)
                        {
                            LedBlinky.ListChange(game.Platform);
                            LedBlinky.GameSelect(game);
                        }
                        this.bottomBoxesLastFocus = true;
                        return true;
                    }
                    else
                    {
                        this.bottomBoxesLastFocus = true;
                        return false;
                    }
                }
                else
                {
                    var indexOverthere = this.topBoxesViewModel.Items.IndexOf(this.topBoxesViewModel.SelectedBox);
                    if (indexOverthere < this.topBoxesViewModel.Items.Count - 1)
                    {
                        this.topBoxesViewModel.SelectedItem = this.topBoxesViewModel.Items[indexOverthere + 1];
                        var game = this.topBoxesViewModel?.SelectedBox?.Game;
                        if (game != null)
                        {
                            LedBlinky.ListChange(game.Platform);
                            LedBlinky.GameSelect(game);
                        }
                        this.bottomBoxesLastFocus = false;
                        return true;
                    }
                    else
                    {
                        this.bottomBoxesLastFocus = false;
                        return false;
                    }
                }
            }
            if (onlyRightPressed)
            {
                this.IndexActive = false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Restarts with the usual 310 ms delay only when the last load was turned away and never
        /// completed, for example because this view was not the active one when it ran.
        /// </summary>
        public void RefreshIfNeeded()
        {
            if (!this.IsLoaded && this.detailsLoadAborted)
            {
                this.NavigationInProgress = true;
                this.LoadSelectedDetails(310);
            }
        }
        /// <summary>
        /// Immediate reload that marks navigation as started; Play hands it to PlayGame as a
        /// callback together with PauseVideo.
        /// </summary>
        public void RefreshFilter()
        {
            this.NavigationInProgress = true;
            this.LoadSelectedDetails(0);
        }

        /// <summary>
        /// Advances to App.GetNextImageType of the current type and applies the result to both
        /// rows. For a known platform row, the platform's own value changes, starting from the
        /// global type if it had none. A title missing from Platforms changes nothing, and every
        /// other filter type changes the global GameImageType. Nothing is saved here.
        /// </summary>
        public void OnSwitchImageType()
        {
            var settings = Root.DataManager.GetGlobalBigBoxSettings();
            if (this.FilterType == FilterType.Platform && this.PlatformTitle != null)
            {
                if (Root.DataManager.Platforms.TryGetValue(this.PlatformTitle, out Unbroken.ValtaLor.Data.PlatformBase platform))
                {
                    string currentType = !string.IsNullOrEmpty(platform.ImageType) ? platform.ImageType : settings.GameImageType;
                    platform.ImageType = App.GetNextImageType(currentType);
                    string newImageType = platform.ImageType;
                    this.RegisterImageTypeGroup(newImageType);
                }
            }
            else
            {
                settings.GameImageType = App.GetNextImageType(settings.GameImageType);
                string newImageType = settings.GameImageType;
                this.RegisterImageTypeGroup(newImageType);
            }
        }

        /// <summary>
        /// The top row's selection is used before the bottom row's; with neither selected nothing
        /// happens.
        /// </summary>
        public void Play()
        {
            var game = this.topBoxesViewModel?.SelectedBox;
            if (game == null)
            {
                var game2 = this.bottomBoxesViewModel?.SelectedBox;
                if (game2 == null) return;
                App.MainViewModel.PlayGame(game2.Game, null, this.PauseVideo, this.RefreshFilter);
                return;
            }
            App.MainViewModel.PlayGame(game.Game, null, this.PauseVideo, this.RefreshFilter);
        }
        /// <summary>
        /// ViewImages, ViewModel and PlayMusic below use the same top-then-bottom order and do
        /// nothing without a selected box.
        /// </summary>
        public void ViewImages()
        {
            var game = this.topBoxesViewModel?.SelectedBox;
            if (game != null)
            {
                App.MainViewModel.ShowImages(game.Game, this);
                return;
            }

            game = this.bottomBoxesViewModel?.SelectedBox;
            if (game != null)
            {
                App.MainViewModel.ShowImages(game.Game, this);
                return;
            }
        }
        public void ViewModel()
        {
            var game = this.topBoxesViewModel?.SelectedBox;
            if (game?.Game != null)
            {
                App.MainViewModel.ShowFlowModelFullscreen(game.Game);
                return;
            }

            game = bottomBoxesViewModel?.SelectedBox;
            if (game?.Game != null)
            {
                App.MainViewModel.ShowFlowModelFullscreen(game.Game);
                return;
            }
        }
        public void PlayMusic()
        {
            var game = this.topBoxesViewModel?.SelectedBox;
            if (game != null)
            {
                new ValtaLor.Windows.MenuActions.PlayMusicMenuAction(game.Game).ForcePlay();
                return;
            }

            game = bottomBoxesViewModel?.SelectedBox;
            if (game != null)
            {
                new ValtaLor.Windows.MenuActions.PlayMusicMenuAction(game.Game).ForcePlay();
                return;
            }
        }
        /// <summary>
        /// Flips only when the side being turned to has an image: showing the back needs a back
        /// image, and returning to the front needs a front image. The box is then redrawn.
        /// </summary>
        public void FlipBox()
        {
            Game game;
            ThumbnailGameViewModel gameViewModel;
            if (this.topBoxesViewModel?.SelectedBox != null)
            {
                game = this.topBoxesViewModel.SelectedBox.Game;
                gameViewModel = this.topBoxesViewModel.SelectedBox;
            }
            else if (this.bottomBoxesViewModel?.SelectedBox != null)
            {
                game = this.bottomBoxesViewModel.SelectedBox.Game;
                gameViewModel = this.bottomBoxesViewModel.SelectedBox;
            }
            else
                return;
            if ((game.ShowBack && !string.IsNullOrEmpty(game.GetActualRandomFrontImage())) || (!game.ShowBack && !string.IsNullOrEmpty(game.GetActualRandomBackImage())))
            {
                game.ShowBack = !game.ShowBack;
                gameViewModel.RefreshImage();
            }
        }
        /// <summary>
        /// Returns false when no box is selected. Otherwise it stops music, pauses video and opens
        /// the game with this filter type.
        /// </summary>
        public bool ShowGameDetails()
        {
            var game = this.topBoxesViewModel?.SelectedBox;
            if (game == null)
            {
                game = this.bottomBoxesViewModel?.SelectedBox;
                if (game == null) return false;
                Music.StopAndResumeBackground();
                PauseVideo();
                App.MainViewModel.ShowGame(game.Game, this.filterType);
                return true;
            }
            Music.StopAndResumeBackground();
            PauseVideo();
            App.MainViewModel.ShowGame(game.Game, this.filterType);
            return true;
        }
        /// <summary>
        /// Closes the index first. A selected top box plays or opens details. With no box selected,
        /// it either drills into a category with visible children or opens the games of the
        /// selected row. A selected bottom box plays or opens details.
        /// </summary>
        public override bool OnEnter()
        {
            if (this.IndexActive)
            {
                this.IndexActive = false;
                return true;
            }

            var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            if (this.topBoxesViewModel?.SelectedBox != null)
            {
                // A new token cancels any pending details load before this view is left.
                FiltersViewModelBase.detailsInstance = Guid.NewGuid();
                if (settings.SkipGameDetailsScreen)
                {
                    this.Play();
                    return true;
                }
                Music.StopAndResumeBackground();
                PauseVideo();
                App.MainViewModel.ShowGame(this.topBoxesViewModel.SelectedBox.Game, this.filterType);
                return true;
            }
            if (this.bottomBoxesViewModel?.SelectedBox == null)
            {
                if (this.selectedFilter != null)
                {
                    // Drilling in clears IsLoaded, saves the current child, pushes the parent,
                    // repopulates for the new parent, restarts music for it, and returns false.
                    if (this.UsePlatformCategories && this.selectedFilter.Platform.GetChildren().Where(p => !p.HideInBigBox).ToList().Count > 0)
                    {
                        this.IsLoaded = false;
                        App.MainViewModel.Sound.PlaySelect();
                        this.SaveLastSelectedChild();
                        this.parentHistory.Push(this.SelectedParent);
                        this.SelectedParent = this.selectedFilter.Platform;
                        Populate(false, true, false);

                        var settingsB = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
                        Music.StartBackgroundMusic(settingsB.ShuffleBackgroundMusic, (int)(settingsB.VolumeBackgroundMusic * settingsB.GetMasterVolume(false)), settingsB.UsePlatformPlaylistCategorySpecificBackgroundMusic, this.SelectedParent as PlatformCategory, this.SelectedParent as Playlist);

                        return false;
                    }
                    FiltersViewModelBase.detailsInstance = Guid.NewGuid();
                    Music.StopAndResumeBackground();
                    PauseVideo();
                    // Platform rows open their Platform object; every other type opens the games
                    // for the filter type and row name.
                    if (filterType == FilterType.Platform)
                        App.MainViewModel.ShowGames(selectedFilter.Platform);
                    else
                        App.MainViewModel.ShowGames(filterType, selectedFilter.Name);
                    return true;
                }
                return false;
            }
            // The bottom row follows the same rule as the top row: SkipGameDetailsScreen plays at
            // once, otherwise details are shown after music stops and video pauses.
            FiltersViewModelBase.detailsInstance = Guid.NewGuid();
            if (!settings.SkipGameDetailsScreen)
            {
                Music.StopAndResumeBackground();
                PauseVideo();
                App.MainViewModel.ShowGame(this.bottomBoxesViewModel.SelectedBox.Game, this.filterType);
                return true;
            }
            else
            {
                this.Play();
                return true;
            }
        }

        /// <summary>
        /// Saves the last selected root platform category.
        /// </summary>
        protected virtual void SaveLastSelectedRootPlatformCategory()
        {
            // Acts only for the Platform type outside attract mode, and only when the row has a
            // platform name. BackgroundReloadSave writes the global LastPlatformCategory, setting
            // it to the name when RememberLastPlatform is on and clearing it otherwise.
            if (filterType == FilterType.Platform && !ValtaLor.Plugins.PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                string platform = this.selectedFilter?.Platform?.Name;

                if (!string.IsNullOrEmpty(platform))
                {
                    if (!(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberLastPlatform))
                    {
                        Root.DataManager.BackgroundReloadSave(() => { Root.DataManager.GetGlobalBigBoxSettings().LastPlatformCategory = null; });
                        return;
                    }
                    Root.DataManager.BackgroundReloadSave(() => Root.DataManager.GetGlobalBigBoxSettings().LastPlatformCategory = platform);
                }
            }
        }

        public virtual void SaveLastSelectedChild()
        {
            // At the root of categories this delegates to SaveLastSelectedRootPlatformCategory.
            // Inside a category, the row's NestedName becomes the parent's LastSelectedChild;
            // without categories, the row's Name becomes the global LastPlatform. With
            // RememberLastPlatform off, these values are cleared instead. A row without a platform
            // name saves nothing.
            if (filterType == FilterType.Platform && !ValtaLor.Plugins.PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                if (UsePlatformCategories && this.SelectedParent == null)
                {
                    this.SaveLastSelectedRootPlatformCategory();
                    return;
                }
                var sectionToRemember = !UsePlatformCategories ? this.selectedFilter?.Platform?.Name : this.selectedFilter?.Platform?.NestedName;
                if (!string.IsNullOrEmpty(sectionToRemember))
                {
                    // The parent and the name are held in locals captured by the save delegate.
                    // The values saved are those of this moment, even though OnEnter and OnEscape
                    // change SelectedParent right after calling here.
                    Platform parentCategory = SelectedParent;
                    if (UsePlatformCategories && parentCategory != null)
                    {
                        if (!(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberLastPlatform))
                        {
                            // Turning remembering off clears LastSelectedChild on every category,
                            // playlist and platform, not only on this parent.
                            Root.DataManager.BackgroundReloadSave(() => { Root.DataManager.PlatformCategories.Values.ToList().ForEach(c => c.LastSelectedChild = null); Root.DataManager.Playlists.Values.ToList().ForEach(p => p.LastSelectedChild = null); Root.DataManager.Platforms.Values.ToList().ForEach(p => p.LastSelectedChild = null); });
                            return;
                        }

                        Root.DataManager.BackgroundReloadSave(() =>
                        {
                            // The parent is looked up again in DataManager by kind: categories by
                            // Name, playlists by PlaylistId, anything else in Platforms by Name. A
                            // parent that is not found is left unchanged.
                            if (parentCategory is PlatformCategory cat)
                            {
                                if (Root.DataManager.PlatformCategories.TryGetValue(cat.Name, out PlatformCategory cat2))
                                    cat2.LastSelectedChild = sectionToRemember;
                            }
                            else if (parentCategory is Playlist plylst)
                            {
                                if (Root.DataManager.Playlists.TryGetValue(plylst.PlaylistId, out Playlist p))
                                    p.LastSelectedChild = sectionToRemember;
                            }
                            else
                            {
                                if (Root.DataManager.Platforms.TryGetValue(parentCategory.Name, out Unbroken.ValtaLor.Data.PlatformBase p))
                                    p.LastSelectedChild = sectionToRemember;
                            }
                        });
                        return;
                    }

                    // Reached only without categories, since both category cases returned above.
                    if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberLastPlatform)
                    {
                        Root.DataManager.BackgroundReloadSave(() => Root.DataManager.GetGlobalBigBoxSettings().LastPlatform = sectionToRemember);
                        return;
                    }
                    Root.DataManager.BackgroundReloadSave(() => Root.DataManager.GetGlobalBigBoxSettings().LastPlatform = null);
                }
            }
        }
    }
}
