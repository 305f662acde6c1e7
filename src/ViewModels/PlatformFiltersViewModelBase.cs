/*
 * Runs the platform selection screen. When the selected item changes, the new title and platform
 * are published and a detail load starts. That load gathers the games behind the selection, picks
 * a random one, builds rows of favorite and recent thumbnails, picks the banner, device and
 * background images, and starts a video either in the device area or as the background. Each load
 * run carries a Guid and compares it with detailsInstance between steps, so a newer selection,
 * OnEnter or OnEscape replaces that value and stops the run. OnEnter moves into category children
 * through parentsStack or opens games, and OnEscape moves back up or leaves to the system view.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Controls;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public abstract class PlatformFiltersViewModelBase : FiltersViewModelBase
    {
        protected DateTime lastUpTime;
        protected DateTime lastDownTime;
        protected DateTime lastPageUpTime;
        protected DateTime lastPageDownTime;

        /// <summary>
        /// Backing field for the highlighted entry; SelectedPlatform and every LoadDetails run read
        /// it, and it is null when nothing is highlighted.
        /// </summary>
        private ImageInfo selectedItem;
        /// <summary>
        /// Holds the SelectedParent of each category level entered by OnEnter, so OnEscape can
        /// restore it; the pushed value may itself be null for the top level.
        /// </summary>
        private readonly Stack<Platform> parentsStack = new Stack<Platform>();
        /// <summary>
        /// The video path chosen by the latest LoadDetails run. It is compared with the next path
        /// to decide whether the playing video must be rebuilt, and the image callbacks read it
        /// when they run, not when they are queued.
        /// </summary>
        private string selectedPlatformVideoPath;

        protected PlatformFiltersViewModelBase(): base(FilterType.Platform)
        {

        }

        public override Platform SelectedPlatform
        {
            // Null when no item is selected, so callers such as the marquee and LED code must
            // accept a null platform.
            get { return this.selectedItem?.Platform; }
        }

        protected ImageInfo SelectedItem
        {
            get { return this.selectedItem; }
            set
            {
                // Reference comparison: assigning the same item again does not republish the
                // title, does not signal the LEDs and does not reload the details.
                if (this.selectedItem == value)
                {
                    return;
                }

                this.selectedItem = value;

                // The title is copied before the change notifications so that bindings refreshed
                // by them already see the new value; a null item gives a null title.
                this.PlatformTitle = this.selectedItem?.Title;
                this.NavigationInProgress = true;

                this.NotifyOfPropertyChange(() => this.PlatformTitle);
                this.NotifyOfPropertyChange(() => this.SelectedPlatform);

                LedBlinky.GameSelect(this.PlatformTitle);

                // Starts a new details load for the item just stored, passing 600 to
                // LoadSelectedDetails.
                this.LoadSelectedDetails(600);
            }
        }

        /// <summary>
        /// Each check of detailsInstance against instance ends this run as soon as a newer run,
        /// OnEnter or OnEscape has replaced the value; properties already assigned by that point
        /// stay as they are.
        /// </summary>
        protected override void LoadDetails(Guid instance)
        {
            #region Load

            if (detailsInstance != instance)
                return;

            var item = this.selectedItem;
            if (item == null)
                return;

            // Loads nothing while another non-popup view, such as a game list, is in front, so a
            // late run cannot swap images under that view.
            if (App.MainViewModel.NonPopupActiveViewModel != this)
                return;

            Culture.ApplySavedCulture(null);

            var platform = item.Platform;

            if (detailsInstance != instance)
                return;

            var config = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            IEnumerable<Game> games;

            // The games come from one of three sources: the playlist's own query, the category's
            // own query, or, for a plain platform, all games filtered here by the theme settings.
            var playlist = platform as Playlist;
            if (playlist != null)
            {
                games = playlist.GetGames(
                    false,
                    config.ShowHiddenGames,
                    config.ShowBrokenGames,
                    config.HideGamesMissingVideos,
                    config.HideGamesMissingBoxFrontImage,
                    config.HideGamesMissingScreenshotImage,
                    config.HideGamesMissingClearLogoImage,
                    config.HideGamesMissingBackgroundImage);
            }
            else
            {
                var category = platform as PlatformCategory;
                if (category != null)
                {
                    games = category.GetGames(
                        config.ShowHiddenGames,
                        config.ShowBrokenGames,
                        config.HideGamesMissingVideos,
                        config.HideGamesMissingBoxFrontImage,
                        config.HideGamesMissingScreenshotImage,
                        config.HideGamesMissingClearLogoImage,
                        config.HideGamesMissingBackgroundImage);
                }
                else
                {
                    // Each test drops a game when its setting is on and the game has that flag.
                    // For example, with ShowHiddenGames false, a game with Hide true is excluded;
                    // with every setting off, all games pass.
                    games = Root.DataManager.Games.Values.Cast<Game>()
                        .Where(game =>
                        {
                            if (!config.ShowHiddenGames && game.Hide)
                                return false;
                            if (!config.ShowBrokenGames && game.Broken)
                                return false;
                            if (config.HideGamesMissingVideos && game.MissingVideo)
                                return false;
                            if (config.HideGamesMissingClearLogoImage && game.MissingClearLogoImage)
                                return false;
                            if (config.HideGamesMissingScreenshotImage && game.MissingScreenshotImage)
                                return false;
                            if (config.HideGamesMissingBackgroundImage && game.MissingBackgroundImage)
                                return false;
                            if (config.HideGamesMissingBoxFrontImage && game.MissingBoxFrontImage)
                                return false;
                            return true;
                        });

                    // FilteredOutCheckStandardValue receives the game's platform and the item
                    // title prefixed with three backticks, and a game is kept only when it returns
                    // false; item is captured, so the title read is the one from the start of this
                    // run.
                    games = games.Where(game => !DataManager.FilteredOutCheckStandardValue(game.Platform, "```" + item.Title));

                    // When the Platforms dictionary has an entry keyed by the item's title, that
                    // platform replaces item.Platform for the images, the video, the marquee and
                    // ActivePlatform; with no match, item.Platform stays.
                    if (Root.DataManager.Platforms.TryGetValue(item.Title, out var matchingPlatform))
                        platform = (Platform)matchingPlatform;
                }
            }

            if (detailsInstance != instance)
                return;

            // The sequence is turned into a list once, so the random pick, the count, the
            // favorites and the recents do not run the filters again. Ordering by a fresh Guid
            // shuffles the list, and FirstOrDefault gives null when no game passed.
            games = games.ToList();

            // Select a random game
            this.RandomGame = games.OrderBy(g => Guid.NewGuid()).FirstOrDefault();

            if (detailsInstance != instance)
                return;

            #region Counts

            this.GamesCount = games.Count();

            if (detailsInstance != instance)
                return;

            #endregion

            // This is the platform after the title match above, so it can differ from
            // SelectedPlatform.
            this.ActivePlatform = platform;

            if (detailsInstance != instance)
                return;

            App.MarqueeViewModel?.SelectPlatform(platform);

            if (detailsInstance != instance)
                return;

            #endregion

            #region Boxes

            // These rows are built locally and reach the screen only through top and bottom after
            // the pause further down.
            var favorites = new BindableCollection<PropertyChangedBase>();
            var recent = new BindableCollection<PropertyChangedBase>();

            var imageType = this.GetImageType();

            if (detailsInstance != instance)
                return;

            if (config.ShowFavoriteGames)
            {
                // At most 20 favorites, sorted by their sort title. For example, 25 favorites give
                // the first 20 alphabetically.
                var favoriteGames = games
                    .Where(game => game.Favorite)
                    .OrderBy(game => game.SortTitleOrTitle)
                    .Take(20);

                foreach (var game in favoriteGames)
                {
                    var thumb = new ThumbnailGameViewModel(this, config.GameImageType);
                    thumb.Init(game, imageType);
                    favorites.Add(thumb);
                }
            }

            if (detailsInstance != instance)
                return;

            if (config.ShowRecentGames)
            {
                // Games never played sort as DateTime.MinValue and so come last. Ties, such as
                // several unplayed games, are broken by the newest DateAdded, and at most 10 are
                // kept.
                var recentGames = games
                    .OrderByDescending(game => game.LastPlayedDate ?? DateTime.MinValue)
                    .ThenByDescending(game => game.DateAdded)
                    .Take(10);

                foreach (var game in recentGames)
                {
                    var thumb = new ThumbnailGameViewModel(this, config.GameImageType);
                    thumb.Init(game, imageType);
                    recent.Add(thumb);
                }
            }

            #endregion

            if (detailsInstance != instance)
                return;

            // The theme's PlatformsUseBackgroundVideos decides below whether the video plays in
            // the device area or as the background.
            var theme = Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme);

            #region Images

            // platform can be null here, so each image path is null in that case and the image
            // lookups are skipped.
            var backgroundImagePath = platform?.GetBigBoxPlatformRandomBackgroundImagePath();

            if (detailsInstance != instance)
                return;

            // Banner lookup runs only when the theme shows platform banners; otherwise ImagePath
            // becomes null.
            var bannerImagePath = config.ShowPlatformBannerImages ? platform?.GetBigBoxPlatformRandomBannerImagePath() : null;

            if (detailsInstance != instance)
                return;

            var deviceImagePath = platform?.GetBigBoxPlatformRandomDeviceImagePath();

            if (detailsInstance != instance)
                return;

            #endregion

            var detailsViewModel = new FilterDetailsViewModel(platform, games);

            if (detailsInstance != instance)
                return;

            // Start video

            var videoPath = platform?.GetPlatformVideoPath(
                Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().PlatformsUseRandomGameVideos,
                true);

            // Computed before the field is overwritten. It is true when the new path equals the
            // previous run's path, including when both are null.
            var videoPathUnchanged = selectedPlatformVideoPath == videoPath;

            selectedPlatformVideoPath = videoPath;

            if (detailsInstance != instance)
                return;

            // Focus is read once here, so the video branches below all use the same answer.
            var hadFocus = State.MainWindowActive;

            // The previous rows are disposed and cleared so that a run producing no rows leaves
            // both null rather than showing stale rows.
            this.top?.Dispose();
            this.bottom?.Dispose();
            this.top = null;
            this.bottom = null;

            if (detailsInstance != instance)
                return;

            // With both kinds, favorites go on top and recents below. With only one kind, it is
            // placed in the bottom row; with neither, both rows stay null. The last argument is
            // true only when there is no video path.
            if (favorites.Count > 0 && recent.Count > 0)
            {
                // Favorites and Recent

                this.top = new ThumbnailListViewModel(
                    Strings.LabelFavorites,
                    favorites,
                    selectedPlatformVideoPath == null);

                this.bottom = new ThumbnailListViewModel(
                    Strings.LabelRecent,
                    recent,
                    selectedPlatformVideoPath == null);
            }
            else if (favorites.Count > 0)
            {
                // Favorites Only

                this.bottom = new ThumbnailListViewModel(
                    Strings.LabelFavorites,
                    favorites,
                    selectedPlatformVideoPath == null);
            }
            else if (recent.Count > 0)
            {
                // Recent Only

                this.bottom = new ThumbnailListViewModel(
                    Strings.LabelRecent,
                    recent,
                    selectedPlatformVideoPath == null);
            }

            if (detailsInstance != instance)
                return;

            // Device Image

            this.DeviceImagePath = deviceImagePath;

            if (detailsInstance != instance)
                return;

            // Banner Image
            this.ImagePath = bannerImagePath;

            if (detailsInstance != instance)
                return;

            this.DetailsViewModel = detailsViewModel;

            if (detailsInstance != instance)
                return;

            // Plugins receive the filter type, the item title and the platform that may have been
            // switched by title above.
            this.OnPluginSelectionChanged(this.filterType, item.Title, platform, null);

            if (detailsInstance != instance)
                return;

            // Background Image

            if (!theme.PlatformsUseBackgroundVideos || String.IsNullOrWhiteSpace(selectedPlatformVideoPath))
                ImageLoader.Enqueue(
                    backgroundImagePath,
                    source =>
                    {
                        // The as-casts give null for the type the background is not, so whichever
                        // kind is current, still image or video, is passed to DelayDispose before
                        // the new image background replaces it. The image is used when the theme
                        // keeps videos out of the background or when there is no video path.
                        DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                        DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
                        this.BackgroundViewModel = new BackgroundViewModel(source);
                    });

            if (detailsInstance != instance)
                return;

            // The rows are emptied now and reassigned only after the pause, so the old rows vanish
            // while the new ones are prepared.
            this.TopBoxesViewModel = null;
            this.BottomBoxesViewModel = null;

            if (detailsInstance != instance)
                return;

            // Unlike the earlier check on NonPopupActiveViewModel, this one also stops when a
            // popup is active, so no video is started behind it.
            if (App.MainViewModel.ActiveViewModel != this)
                return;

            // Here the video plays in ImageVideoViewModel, over the device image. With focus, it
            // is rebuilt only if the path changed, no view model exists or the path is null, so an
            // unchanged video keeps playing. Without focus, only the image is shown.
            if (!theme.PlatformsUseBackgroundVideos)
            {
                if (hadFocus && App.MainViewModel.ActiveViewModel == this)
                {
                    if (!videoPathUnchanged ||
                        this.ImageVideoViewModel == null ||
                        selectedPlatformVideoPath == null)
                    {
                        // The engine name must equal "VLC" exactly. That engine's view model is
                        // created first and receives the image and path through Init; the other
                        // engine takes them in its constructor.
                        if (config.VideoPlaybackEngine == "VLC")
                            ImageLoader.Enqueue(
                                deviceImagePath,
                                source =>
                                {
                                    DelayDispose(this.ImageVideoViewModel);
                                    var viewModel = new ImageVideoViewModel(false);
                                    this.ImageVideoViewModel = viewModel;
                                    // Reads the field when the image arrives, so a newer run's
                                    // path is used if one has replaced it.
                                    viewModel.Init(source, this.selectedPlatformVideoPath);
                                });
                        else
                            ImageLoader.Enqueue(
                                deviceImagePath,
                                source =>
                                {
                                    DelayDispose(this.ImageVideoViewModel);
                                    this.ImageVideoViewModel = new ImageVideoViewModel(
                                        source,
                                        this.selectedPlatformVideoPath,
                                        false);
                                });
                    }
                }
                else if (config.VideoPlaybackEngine == "VLC")
                    ImageLoader.Enqueue(
                        deviceImagePath,
                        source =>
                        {
                            // The window had no focus, so the view model is built with a null
                            // video path and shows only the device image.
                            DelayDispose(this.ImageVideoViewModel);
                            var viewModel = new ImageVideoViewModel(false);
                            this.ImageVideoViewModel = viewModel;
                            viewModel.Init(source, null);
                        });
                else
                    ImageLoader.Enqueue(
                        deviceImagePath,
                        source =>
                        {
                            DelayDispose(this.ImageVideoViewModel);
                            this.ImageVideoViewModel = new ImageVideoViewModel(source, null, false);
                        });
            }
            else
            {
                // Same rules as the device branch, but the video becomes BackgroundViewModel, and
                // either kind of previous background is disposed first.
                if (hadFocus && App.MainViewModel.ActiveViewModel == this)
                {
                    if (!videoPathUnchanged ||
                        this.BackgroundViewModel == null ||
                        selectedPlatformVideoPath == null)
                    {
                        if (config.VideoPlaybackEngine == "VLC")
                            ImageLoader.Enqueue(
                                deviceImagePath,
                                source =>
                                {
                                    DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                                    DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
                                    var viewModel = new ImageVideoViewModel(false);
                                    this.BackgroundViewModel = viewModel;
                                    viewModel.Init(source, this.selectedPlatformVideoPath);
                                });
                        else
                            ImageLoader.Enqueue(
                                deviceImagePath,
                                source =>
                                {
                                    DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                                    DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
                                    this.BackgroundViewModel = new ImageVideoViewModel(
                                        source,
                                        this.selectedPlatformVideoPath,
                                        false);
                                });
                    }
                }
                else if (config.VideoPlaybackEngine == "VLC")
                    ImageLoader.Enqueue(
                        deviceImagePath,
                        source =>
                        {
                            // The window had no focus, so the background is built from the device
                            // image with a null video path.
                            DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                            DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
                            var viewModel = new ImageVideoViewModel(false);
                            this.BackgroundViewModel = viewModel;
                            viewModel.Init(source, null);
                        });
                else
                    ImageLoader.Enqueue(
                        deviceImagePath,
                        source =>
                        {
                            DelayDispose(this.BackgroundViewModel as BackgroundViewModel);
                            DelayDispose(this.BackgroundViewModel as ImageVideoViewModel);
                            this.BackgroundViewModel = new ImageVideoViewModel(source, null, false);
                        });
            }

            if (detailsInstance != instance)
                return;

            // The boxes, IsLoaded and the deferred Enter/Escape below are applied only if this
            // run is still current after these 700 ms.
            Thread.Sleep(700); // Give current animation time to show progress

            if (detailsInstance != instance)
                return;

            // Published only after the pause, and only if no newer run, OnEnter or OnEscape
            // intervened, so rows from an abandoned run never appear.
            this.TopBoxesViewModel = this.top;
            this.BottomBoxesViewModel = this.bottom;
            this.IsLoaded = true;

            // Enter or Escape presses stored while loading are replayed at Input priority, Escape
            // first. Each flag is cleared before its call is queued, so a press is replayed at
            // most once.
            if (escapeDelayed)
            {
                escapeDelayed = false;
                Threading.InvokeFunc(() => OnEscape(false), DispatcherPriority.Input);
            }

            if (enterDelayed)
            {
                enterDelayed = false;
                Threading.InvokeFunc(() => OnEnter(), DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Passes the remeasure to the details panel, to each filter and to both thumbnail rows,
        /// skipping any that are null.
        /// </summary>
        public override void Remeasure()
        {
            this.DetailsViewModel?.Remeasure();

            if (this.Filters != null)
                foreach (var filter in this.Filters)
                    filter.Remeasure();

            this.TopBoxesViewModel?.Remeasure();
            this.BottomBoxesViewModel?.Remeasure();
        }

        /// <summary>
        /// On returning to this screen, the back label, sounds, marquee, video and LEDs are brought
        /// back in line with the current selection.
        /// </summary>
        public override void OnActivated()
        {
            this.PreviousPage = App.MainViewModel.PreviousViewModelTitle;

            App.MainViewModel?.Sound?.InitializeSounds(null);

            App.MarqueeViewModel?.SelectPlatform(SelectedPlatform);

            // The device-area video wins; otherwise the background is resumed only if it is a
            // video view model, and nothing happens if neither exists.
            if ((this.ImageVideoViewModel ??
                 this.BackgroundViewModel as ImageVideoViewModel) is { } imageVideoViewModel)
                imageVideoViewModel.ResumeVideo();

            // Resuming the view's videos is queued at Input priority rather than run inline.
            Threading.Invoke(this.ResumeVideosAfterActivation, DispatcherPriority.Input);

            // Passes the platform name, or null when nothing is selected, to the LED output.
            LedBlinky.GameSelect(this.SelectedPlatform?.Name);
        }

        /// <summary>
        /// Returns true when it left for a games list, a game or play. It returns false when
        /// nothing is selected or when it only moved into a category.
        /// </summary>
        public override bool OnEnter()
        {
            var config = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

            // With no thumbnail selected in either row, Enter acts on the highlighted platform
            // entry itself.
            if (this.topBoxesViewModel?.SelectedBox == null &&
                this.bottomBoxesViewModel?.SelectedBox == null)
            {
                if (this.selectedItem == null)
                    return false;

                // Moves into a category only when categories are on and at least one child is not
                // hidden in BigBox. For example, a category whose three children are all hidden
                // opens its games list instead.
                if (this.UsePlatformCategories &&
                    this.SelectedItem.Platform.GetChildren().Where(p => !p.HideInBigBox).ToList() is { Count: > 0 })
                {
                    this.IsLoaded = false;

                    App.MainViewModel.Sound.PlaySelect();

                    SaveLastSelectedChild();

                    // The current parent is pushed before it is replaced, so OnEscape can pop it
                    // back; Populate then lists the new parent's children.
                    this.parentsStack.Push(this.SelectedParent);
                    this.SelectedParent = this.SelectedItem.Platform;
                    Populate(false, true, false);
                    
                    // The as-casts pass the new parent as category or playlist, giving null for
                    // the other type, so category- or playlist-specific music can start.
                    Music.StartBackgroundMusic(
                        config.ShuffleBackgroundMusic,
                        (int)(config.VolumeBackgroundMusic * config.GetMasterVolume(false)),
                        config.UsePlatformPlaylistCategorySpecificBackgroundMusic,
                        this.SelectedParent as PlatformCategory,
                        this.SelectedParent as Playlist);

                    return false;
                }

                // A fresh Guid stops any running LoadDetails before this screen is left.
                detailsInstance = Guid.NewGuid();

                Music.StopAndResumeBackground();

                this.PauseVideo();

                App.MainViewModel.ShowGames(this.selectedItem.Platform, null, null, false);

                return true;
            }

            detailsInstance = Guid.NewGuid();

            // The top row's selection wins. bottomBoxesViewModel can be read without a null check
            // because reaching this line means at least one row has a SelectedBox.
            var selectedBox = this.topBoxesViewModel?.SelectedBox ?? this.bottomBoxesViewModel.SelectedBox;

            // Skip game details view if setting is enabled
            if (config.SkipGameDetailsScreen)
            {
                // With the details screen skipped, the selected game is played straight away.
                this.Play();
            }
            else
            {
                Music.StopAndResumeBackground();

                this.PauseVideo();

                App.MainViewModel.ShowGame(selectedBox.Game, this.filterType);
            }

            return true;
        }

        /// <summary>
        /// Escape is handled in order: it closes the index first, then moves one category level up,
        /// and otherwise leaves for the system view.
        /// </summary>
        public override bool OnEscape(bool held)
        {
            if (this.IndexActive)
            {
                this.IndexActive = false;
                return true;
            }

            if (this.UsePlatformCategories && this.SelectedParent != null)
            {
                // Guid.Empty stops any running LoadDetails before the list is repopulated.
                detailsInstance = Guid.Empty;

                SaveLastSelectedChild();
                // An empty stack means the top level, shown with a null parent.
                this.SelectedParent = this.parentsStack.Count > 0 ? this.parentsStack.Pop() : null;
                this.Populate(false, true, true);
                
                var config = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
                // Null category and playlist are passed because the screen is moving back up a
                // level.
                Music.StartBackgroundMusic(
                    config.ShuffleBackgroundMusic,
                    (int)(config.VolumeBackgroundMusic * config.GetMasterVolume(false)),
                    config.UsePlatformPlaylistCategorySpecificBackgroundMusic,
                    null,
                    null);
            }
            else
            {
                // When the global setting requires a held press, a short press does nothing and
                // returns false; the comparison with true also covers missing settings.
                if (!held && Root.DataManager.GetGlobalBigBoxSettings()?.RequireHoldToBackToSystem == true)
                    return false;

                detailsInstance = Guid.Empty;

                // In category mode the last child is saved only on the path above, not when
                // leaving to the system view.
                if (!UsePlatformCategories)
                    SaveLastSelectedChild();

                Music.StopAndResumeBackground();

                this.PauseVideo();

                App.MainViewModel.ShowSystem(false);
            }

            return true;
        }

        /// <summary>
        /// The list is filled only after the base class has attached the view.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            Populate(true, false, false);
        }

        /// <summary>
        /// Does nothing unless the view is a UserControl. Both video control types found in its
        /// visual tree resume playing, and each FlowControl requeues its images.
        /// </summary>
        private void ResumeVideosAfterActivation()
        {
            if (this.View is not UserControl userControl)
                return;

            foreach (var videoControl in FindVisualChildren<VideoControl>(userControl))
                videoControl.ResumeVideo();

            foreach (var videoControl in FindVisualChildren<BigBox.Controls.VideoControl>(userControl))
                videoControl.ResumeVideo();

            // Flow controls requeue their images.
            foreach (var flowControl in FindVisualChildren<FlowControl>(userControl))
                flowControl.RequeueImages();
        }
    }
}
