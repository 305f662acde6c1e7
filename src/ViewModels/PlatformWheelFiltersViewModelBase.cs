/*
 * Drives a wheel-style list of platforms, playlists or platform categories by filling a
 * FlowControl found in the view, routing navigation input to it and saving the last selection
 * through background saves. Populate builds a filtered, usually sorted list, adds each entry on
 * the dispatcher, then selects the remembered entry without animation. The move, page and arrow
 * handlers throttle repeated input, shift focus between the wheel and the top and bottom box rows,
 * and copy the control's selection into SelectedItem. After Dispose the FlowControl property
 * returns null, and the handlers that check for that do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.BigBox.Controls;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Transitions;
using Unbroken.ValtaLor.Windows.Audio;
using Unbroken.ValtaLor.Plugins;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public abstract class PlatformWheelFiltersViewModelBase : PlatformFiltersViewModelBase
    {
        /// <summary>
        /// Cached on the first successful lookup of the named element in the view and released in
        /// Dispose.
        /// </summary>
        private FlowControl _flowControl;

        /// <summary>
        /// Null until the layout has been worked out; it stays null, and so reads as false, while
        /// no FlowControl can be found.
        /// </summary>
        private bool? _isContinuous;

        /// <summary>
        /// Set at the start of Dispose so the FlowControl property stops looking up or returning
        /// the control.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Number of entries added by the latest Populate, reset to zero at its start and increased
        /// inside each dispatched add.
        /// </summary>
        private int _count;

        /// <summary>
        /// True for a vertical wheel, where next and previous move along Y and Up and Down drive
        /// the wheel instead of the box rows. It is worked out on the dispatcher at Input priority
        /// the first time it is read.
        /// </summary>
        private bool IsContinuous
        {
            get
            {
                if (!_isContinuous.HasValue)
                    Threading.Invoke(new Action(UpdateIsContinuous), DispatcherPriority.Input);
                return _isContinuous.HasValue && _isContinuous.Value;
            }
        }

        /// <summary>
        /// Looks up the element named "FlowControl" inside the view's content and sets the theme's
        /// platform list transition on it once, when it is first found. The lookup is repeated on
        /// each read until it succeeds.
        /// </summary>
        private FlowControl FlowControl
        {
            get
            {
                if (_disposed)
                    return null;

                if (_flowControl == null)
                {
                    _flowControl = ((ContentControl)View)?.Content is FrameworkElement frameworkElement && frameworkElement.FindName("FlowControl") is FlowControl result ? result : null;
                    if (_flowControl != null)
                        _flowControl.TransitionSelector = Transitions.Transitions.GetTransitionSelector(Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().PlatformsListTransition);
                    return _flowControl;
                }

                return _flowControl;
            }
        }

        public override int Count => _count;

        /// <summary>
        /// Returns a new WheelCoverFactory on each read.
        /// </summary>
        public CoverFactoryBase CoverFactory => new WheelCoverFactory();

        /// <summary>
        /// Nothing is saved in attract mode or when the selection has no title. When remembering is
        /// off the stored category is cleared instead, so a later start does not go back to an old
        /// one.
        /// </summary>
        protected override void SaveLastSelectedRootPlatformCategory()
        {
            if (PluginHelper.StateManager.IsBigBoxInAttractMode)
                return;

            var title = SelectedItem?.Title;
            if (string.IsNullOrEmpty(title))
                return;

            // The title is copied into a local before the background save runs, so the save uses
            // the selection at call time even if it changes before the save executes.
            if (Root.DataManager.GetGlobalBigBoxSettings().RememberLastPlatform)
                Root.DataManager.BackgroundReloadSave(new Action(() => Root.DataManager.GetGlobalBigBoxSettings().LastPlatformCategory = title));
            else
                Root.DataManager.BackgroundReloadSave(new Action(() => Root.DataManager.GetGlobalBigBoxSettings().LastPlatformCategory = null));
        }

        /// <summary>
        /// Saves the selected title on the parent it belongs to when categories are used, or as the
        /// global last platform otherwise. At the root of the category tree it defers to
        /// SaveLastSelectedRootPlatformCategory.
        /// </summary>
        public override void SaveLastSelectedChild()
        {
            if (UsePlatformCategories && SelectedParent == null)
            {
                SaveLastSelectedRootPlatformCategory();
                return;
            }

            if (PluginHelper.StateManager.IsBigBoxInAttractMode)
                return;

            // The title and parent are captured before the background action is queued, so a later
            // change of selection cannot redirect the save.
            var title = SelectedItem?.Title;
            var parent = SelectedParent;
            if (string.IsNullOrEmpty(title))
                return;
            if (UsePlatformCategories && parent != null)
            {
                if (Root.DataManager.GetGlobalBigBoxSettings().RememberLastPlatform)
                {
                    Root.DataManager.BackgroundReloadSave(new Action(() =>
                    {
                        // Category and playlist are tested before the plain Platform case, since a
                        // playlist also counts as a Platform and would otherwise match there. Each
                        // parent is looked up again in the data manager's dictionaries by id or
                        // name, and the save is skipped if it is not found.
                        if (!(parent is PlatformCategory platformCategory))
                        {
                            if (parent is Playlist playlist)
                            {
                                if (Root.DataManager.Playlists.TryGetValue(playlist.PlaylistId, out var playlist1))
                                    playlist1.LastSelectedChild = title;
                            }
                            else
                            {
                                if (!(parent is Platform platform))
                                    return;
                                if (Root.DataManager.Platforms.TryGetValue(platform.Name, out var platform1))
                                    platform1.LastSelectedChild = title;
                            }
                        }
                        else if (Root.DataManager.PlatformCategories.TryGetValue(platformCategory.Name, out var platformCategory1))
                            platformCategory1.LastSelectedChild = title;
                    }));
                }
                else
                    Root.DataManager.BackgroundReloadSave(new Action(() =>
                    {
                        // With remembering off, every category, playlist and platform loses its
                        // stored child, not just the current parent.
                        foreach (var platformCategory in Root.DataManager.PlatformCategories.Values)
                            platformCategory.LastSelectedChild = null;
                        foreach (var playlist in Root.DataManager.Playlists.Values)
                            playlist.LastSelectedChild = null;
                        foreach (var platform in Root.DataManager.Platforms.Values)
                            platform.LastSelectedChild = null;
                    }));
            }
            else if (Root.DataManager.GetGlobalBigBoxSettings().RememberLastPlatform)
                Root.DataManager.BackgroundReloadSave(new Action(() => Root.DataManager.GetGlobalBigBoxSettings().LastPlatform = title));
            else
                Root.DataManager.BackgroundReloadSave(new Action(() => Root.DataManager.GetGlobalBigBoxSettings().LastPlatform = null));
        }

        /// <summary>
        /// Fills the wheel from scratch. If the control is missing this returns at once. If it
        /// already has items it returns as well, unless forceRepopulate asks for a clear first.
        /// Entries are added on the dispatcher, then the remembered entry is selected without
        /// animation and SelectedItem is taken from the control.
        /// </summary>
        public override void Populate(bool first = false, bool forceRepopulate = false, bool back = false)
        {
            _count = 0;
            // A null FlowControl fails the forceRepopulate test as well, so the code below never
            // runs without a control.
            if (FlowControl == null || FlowControl.Items.Count > 0)
            {
                if (FlowControl != null & forceRepopulate)
                {
                    FlowControl.ReadyForPresentation = false;
                    // Clear receives the inverse of back, the flag the caller passes when going
                    // back.
                    FlowControl.Clear(!back);
                }
                else
                    return;
            }
            // Each handler is removed before it is added again so that repeated populates do not
            // subscribe it twice and fire it more than once per event.
            FlowControl.IndexUpdatedFromMouse -= new EventHandler(this.FlowControl_IndexUpdatedFromMouse);
            FlowControl.IndexUpdatedFromMouse += new EventHandler(this.FlowControl_IndexUpdatedFromMouse);
            FlowControl.MouseClick -= new EventHandler(this.FlowControl_MouseClick);
            FlowControl.MouseClick += new EventHandler(this.FlowControl_MouseClick);
            // Theme settings decide which entries count as having games: hidden and broken games,
            // and games missing a video or an image.
            BigBoxSettings currentThemeSpecificBigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            List<Platform> list;
            if (!PlaylistsOnly)
            {
                if (!UsePlatformCategories)
                {
                    // Flat mode: visible platforms plus visible playlists flagged
                    // IncludeWithPlatforms, sorted together by sort title.
                    list = Root.DataManager.Platforms.Values.Cast<Platform>().Where<Platform>((Func<Platform, bool>) (platform =>
                    {
                        if (platform.HideInBigBox)
                            return false;
                        return platform.HasGames(currentThemeSpecificBigBoxSettings.ShowHiddenGames, currentThemeSpecificBigBoxSettings.ShowBrokenGames, currentThemeSpecificBigBoxSettings.HideGamesMissingVideos, currentThemeSpecificBigBoxSettings.HideGamesMissingBoxFrontImage, currentThemeSpecificBigBoxSettings.HideGamesMissingScreenshotImage, currentThemeSpecificBigBoxSettings.HideGamesMissingClearLogoImage, currentThemeSpecificBigBoxSettings.HideGamesMissingBackgroundImage);
                    })).ToList<Platform>();
                    list.AddRange((IEnumerable<Platform>) Root.DataManager.Playlists.Values.Where<Playlist>((Func<Playlist, bool>) (p =>
                    {
                        if (p.HideInBigBox || !p.IncludeWithPlatforms)
                            return false;
                        return p.HasGames(currentThemeSpecificBigBoxSettings.ShowHiddenGames, currentThemeSpecificBigBoxSettings.ShowBrokenGames, currentThemeSpecificBigBoxSettings.HideGamesMissingVideos, currentThemeSpecificBigBoxSettings.HideGamesMissingBoxFrontImage, currentThemeSpecificBigBoxSettings.HideGamesMissingScreenshotImage, currentThemeSpecificBigBoxSettings.HideGamesMissingClearLogoImage, currentThemeSpecificBigBoxSettings.HideGamesMissingBackgroundImage);
                    })));
                    list = list.OrderBy<Platform, string>((Func<Platform, string>) (platform => platform.SortTitleOrTitle)).ToList<Platform>();
                }
                else if (SelectedParent == null)
                {
                    // Root categories come from the cache in its own order, keeping those with games
                    // to show.
                    list = App.GetCachedPlatformCategories().Where<Platform>((Func<Platform, bool>) (platform => platform.HasGames(currentThemeSpecificBigBoxSettings.ShowHiddenGames, currentThemeSpecificBigBoxSettings.ShowBrokenGames, currentThemeSpecificBigBoxSettings.HideGamesMissingVideos, currentThemeSpecificBigBoxSettings.HideGamesMissingBoxFrontImage, currentThemeSpecificBigBoxSettings.HideGamesMissingScreenshotImage, currentThemeSpecificBigBoxSettings.HideGamesMissingClearLogoImage, currentThemeSpecificBigBoxSettings.HideGamesMissingBackgroundImage))).ToList<Platform>();
                }
                else
                {
                    // Children of the selected category keep the same hidden and has-games filter
                    // and are sorted by sort title.
                    list = SelectedParent.GetChildren().Cast<Platform>().Where<Platform>((Func<Platform, bool>) (platform => !platform.HideInBigBox && platform.HasGames(currentThemeSpecificBigBoxSettings.ShowHiddenGames, currentThemeSpecificBigBoxSettings.ShowBrokenGames, currentThemeSpecificBigBoxSettings.HideGamesMissingVideos, currentThemeSpecificBigBoxSettings.HideGamesMissingBoxFrontImage, currentThemeSpecificBigBoxSettings.HideGamesMissingScreenshotImage, currentThemeSpecificBigBoxSettings.HideGamesMissingClearLogoImage, currentThemeSpecificBigBoxSettings.HideGamesMissingBackgroundImage))).ToList<Platform>();
                    list = list.OrderBy<Platform, string>((Func<Platform, string>) (platform => platform.SortTitleOrTitle)).ToList<Platform>();
                }

            }
            else
            {
                list =
                    !currentThemeSpecificBigBoxSettings.HideAutoGeneratedPlaylistsFromPlaylistsView
                        ? Root.DataManager.Playlists.Values.Where(p =>
                                !p.HideInBigBox &&
                                p.HasGames(currentThemeSpecificBigBoxSettings.ShowHiddenGames,
                                    currentThemeSpecificBigBoxSettings.ShowBrokenGames,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingVideos,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingBoxFrontImage,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingScreenshotImage,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingClearLogoImage,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingBackgroundImage))
                            .OrderBy(p => p.SortTitleOrTitle).ToList().Cast<Platform>().ToList()
                        : Root.DataManager.Playlists.Values.Where(p =>
                                !p.IsAutogenerated && !p.HideInBigBox &&
                                p.HasGames(currentThemeSpecificBigBoxSettings.ShowHiddenGames,
                                    currentThemeSpecificBigBoxSettings.ShowBrokenGames,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingVideos,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingBoxFrontImage,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingScreenshotImage,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingClearLogoImage,
                                    currentThemeSpecificBigBoxSettings.HideGamesMissingBackgroundImage))
                            .OrderBy(p => p.SortTitleOrTitle).ToList<Platform>();
            }

            // Stays 0, the first entry, when nothing matches the saved name.
            int lastIndex = 0;
            // The saved name comes from the global last platform in flat mode, from the parent's
            // last child inside a category, and from the last root category at the top level.
            string savedPlatform = !UsePlatformCategories ? currentThemeSpecificBigBoxSettings.LastPlatform : (SelectedParent != null ? SelectedParent.LastSelectedChild : currentThemeSpecificBigBoxSettings.LastPlatformCategory);

            var platforms = list;
            var counter = 0;
            foreach (var platform in platforms)
            {
                // A separate local per iteration gives each dispatched closure its own entry.
                var localPlatform = platform;
                Threading.Invoke(new Action(() =>
                {
                    // Falls back to "Clear Logo" when the control has no image type set. The path
                    // itself is only resolved when the control calls the delegate.
                    var imageType = string.IsNullOrEmpty(FlowControl.ImageType) ? "Clear Logo" : FlowControl.ImageType;
                    var customImageType = FlowControl.CustomImageType;
                    FlowControl.Add(counter, platforms.Count, localPlatform, filterType, () =>
                    {
                        return GetImagePath(localPlatform.Name, imageType, localPlatform is Playlist, localPlatform is PlatformCategory, customImageType);
                    }, Root.CurrentBigBoxTheme);
                    _count++;
                }), DispatcherPriority.Input);
                // With categories, the nested name is tried first and the plain name after it.
                // When several entries match, the last one sets the index.
                if (UsePlatformCategories && localPlatform?.NestedName?.Equals(savedPlatform) == true)
                {
                    lastIndex = list.IndexOf(localPlatform);
                }
                else if (localPlatform?.Name?.Equals(savedPlatform) == true)
                {
                    lastIndex = list.IndexOf(localPlatform);
                }
                counter++;
            }
            // ReadyForPresentation is set again after the adds. Animation is switched off only for
            // the initial SelectIndex so the wheel jumps straight to the saved entry, and the
            // theme's setting is put back afterwards.
            Threading.Invoke(new Action(() =>
            {
                FlowControl.ReadyForPresentation = true;
                var animate = FlowControl.Animate;
                FlowControl.Animate = false;
                FlowControl.SelectIndex(lastIndex);
                FlowControl.Animate = animate;
            }), DispatcherPriority.Input);

            SelectedItem = FlowControl.SelectedImageInfo;
        }

        /// <summary>
        /// Moves the wheel one step back, or moves focus from the bottom box row to the top row. It
        /// returns false when the input falls inside the 80 ms throttle, which does not apply in
        /// attract mode.
        /// </summary>
        private bool TryMovePrevious(bool held)
        {
            if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                 if (DateTime.Now.Subtract(lastUpTime).TotalMilliseconds < 80.0)
                     return false;
            }
            // The previous move time is kept so the animation lasts as long as the gap between
            // presses. For example, presses 150 ms apart give a 150 ms animation, so fast repeats
            // scroll faster.
            var startTime = this.lastUpTime;
            // A vertical wheel moves along Y, a horizontal one along X.
            this.NavigationDirection = IsContinuous ? new Point(0.0, 1.0) : new Point(-1.0, 0.0);
            SetSelectorDirections(false);
            // Any top box selection is dropped, since moving back never stays in the top row.
            if (topBoxesViewModel?.SelectedBox != null)
                topBoxesViewModel.SelectedItem = null;
            if (bottomBoxesViewModel?.SelectedBox != null)
            {
                if (topBoxesViewModel != null && topBoxesViewModel.Items.Count > 0)
                {
                    var index = bottomBoxesViewModel.Items.IndexOf(bottomBoxesViewModel.SelectedBox);
                    bottomBoxesViewModel.SelectedItem = null;
                    // Keeps the same column, clamped to the last top box. For example, bottom
                    // index 5 with 3 top boxes selects top index 2. This path returns without
                    // moving the wheel or updating lastUpTime.
                    topBoxesViewModel.SelectedItem = topBoxesViewModel.Items[topBoxesViewModel.Items.Count > index ? index : topBoxesViewModel.Items.Count - 1];
                    bottomBoxesLastFocus = false;
                    return true;
                }
                bottomBoxesViewModel.SelectedItem = null;
            }

            Threading.Invoke(new Action(() =>
            {
                var flowControl = this.FlowControl;
                if (flowControl == null)
                    return;
                // On the first move startTime is DateTime's default value, so this difference can
                // be very large.
                flowControl.AnimationDuration = TimeSpan.FromMilliseconds(DateTime.Now.Subtract(startTime).TotalMilliseconds);
                flowControl.MoveLeft(held);
                this.SelectedItem = flowControl.SelectedImageInfo;
            }), DispatcherPriority.Input);
            // The throttle time is updated right after the dispatcher call that moves the wheel.
            lastUpTime = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Mirror of TryMovePrevious: steps the wheel forward, or moves focus from the top box row
        /// to the bottom row. The same 80 ms throttle applies outside attract mode.
        /// </summary>
        private bool TryMoveNext(bool held)
        {
            if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                if (DateTime.Now.Subtract(lastDownTime).TotalMilliseconds < 80.0) return false;
            }
            var startTime = this.lastDownTime;
            this.NavigationDirection = IsContinuous ? new Point(0.0, -1.0) : new Point(1.0, 0.0);
            SetSelectorDirections(true);
            if (bottomBoxesViewModel?.SelectedBox != null)
                bottomBoxesViewModel.SelectedItem = null;
            if (topBoxesViewModel?.SelectedBox != null)
            {
                if (bottomBoxesViewModel != null && bottomBoxesViewModel.Items.Count > 0)
                {
                    var index = topBoxesViewModel.Items.IndexOf(topBoxesViewModel.SelectedBox);
                    topBoxesViewModel.SelectedItem = null;
                    // The same column is kept, clamped to the last bottom box. Unlike the previous
                    // case, this path also records lastDownTime before returning.
                    bottomBoxesViewModel.SelectedItem = bottomBoxesViewModel.Items[bottomBoxesViewModel.Items.Count > index ? index : bottomBoxesViewModel.Items.Count - 1];
                    bottomBoxesLastFocus = true;
                    lastDownTime = DateTime.Now;
                    return true;
                }
                topBoxesViewModel.SelectedItem = null;
            }
            
            Threading.Invoke(new Action(() =>
            {
                var flowControl = this.FlowControl;
                if (flowControl == null)
                    return;
                flowControl.AnimationDuration = TimeSpan.FromMilliseconds(DateTime.Now.Subtract(startTime).TotalMilliseconds);
                flowControl.MoveRight(held);
                this.SelectedItem = flowControl.SelectedImageInfo;
            }), DispatcherPriority.Input);
            lastDownTime = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Sound rules: outside attract mode, a single press always plays the move sound and a held
        /// input plays it only if PlayMoveWhileInputHeld is set. In attract mode it plays only if
        /// PlayMoveInAttractMode is set. No sound plays when the move was throttled.
        /// </summary>
        public override void OnMoveNext(bool held)
        {
            if (!TryMoveNext(held))
                return;

            // Falls back to the global settings when there are no theme-specific ones.
            BigBoxSettings settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
            if (!Root.StateManager.IsBigBoxInAttractMode)
            {
                if (held)
                {
                    if (settings?.PlayMoveWhileInputHeld == true)
                        App.MainViewModel.Sound.PlayMove(false);
                }
                else
                    App.MainViewModel.Sound.PlayMove(false);
            }
            else
            {
                if (settings?.PlayMoveInAttractMode == true)
                    App.MainViewModel.Sound.PlayMove(false);
            }
        }

        /// <summary>
        /// Same sound rules as OnMoveNext, applied after a successful backward move.
        /// </summary>
        public override void OnMovePrevious(bool held)
        {
            if (!TryMovePrevious(held))
                return;

            BigBoxSettings settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
            if (!Root.StateManager.IsBigBoxInAttractMode)
            {
                if (!held)
                    App.MainViewModel.Sound.PlayMove(false);
                else if (settings?.PlayMoveWhileInputHeld == true)
                    App.MainViewModel.Sound.PlayMove(false);
            }
            else
            {
                if (settings?.PlayMoveInAttractMode != true)
                    return;
                App.MainViewModel.Sound.PlayMove(false);
            }
        }

        /// <summary>
        /// In a horizontal wheel outside attract mode, Up moves between the box rows and the wheel.
        /// A vertical wheel, or any wheel in attract mode, is moved back one step instead.
        /// </summary>
        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            if (!IsContinuous && !Root.StateManager.IsBigBoxInAttractMode)
            {
                if (bottomBoxesViewModel?.SelectedBox != null)
                {
                    if (usingTopBoxes && topBoxesViewModel != null && topBoxesViewModel.Items.Count > 0)
                    {
                        // The box moves run only when Up is the sole input, otherwise the input is
                        // left unhandled.
                        if (!onlyUpPressed)
                            return false;
                        var index = bottomBoxesViewModel.Items.IndexOf(bottomBoxesViewModel.SelectedBox);
                        bottomBoxesViewModel.SelectedItem = null;
                        topBoxesViewModel.SelectedItem = topBoxesViewModel.Items[topBoxesViewModel.Items.Count > index ? index : topBoxesViewModel.Items.Count - 1];
                        // LedBlinky is given the new game's platform as the list and then the game
                        // itself.
                        var game = topBoxesViewModel?.SelectedBox?.Game;
                        if (game != null)
                        {
                            LedBlinky.ListChange(game.Platform);
                            LedBlinky.GameSelect(game);
                        }
                        bottomBoxesLastFocus = false;
                        return true;
                    }
                    if (!onlyUpPressed)
                        return false;
                    bottomBoxesViewModel.SelectedItem = null;
                    // Leaving the boxes for the wheel switches LedBlinky back to this view's list
                    // name.
                    LedBlinky.ListChange(LedBlinkyListName);
                    return true;
                }
                // With the top row focused, Up returns focus to the wheel. With no box focused, Up
                // is left unhandled.
                if (!usingTopBoxes || topBoxesViewModel?.SelectedBox == null)
                    return false;
                topBoxesViewModel.SelectedItem = null;
                LedBlinky.ListChange(LedBlinkyListName);
                return true;
            }
            return TryMovePrevious(held);
        }

        /// <summary>
        /// Counterpart of OnUp. In a horizontal wheel outside attract mode, Down moves focus from
        /// the top row to the bottom row or back to the wheel, and from the wheel into the first
        /// top box, or into the first bottom box when top boxes are not in use. Otherwise it moves
        /// the wheel forward.
        /// </summary>
        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            if (!IsContinuous && !Root.StateManager.IsBigBoxInAttractMode)
            {
                if (topBoxesViewModel?.SelectedBox != null)
                {
                    if (usingBottomBoxes && bottomBoxesViewModel != null && bottomBoxesViewModel.Items.Count > 0)
                    {
                        if (!onlyDownPressed)
                            return false;
                        var index = topBoxesViewModel.Items.IndexOf(topBoxesViewModel.SelectedBox);
                        topBoxesViewModel.SelectedItem = null;
                        bottomBoxesViewModel.SelectedItem = bottomBoxesViewModel.Items[bottomBoxesViewModel.Items.Count > index ? index : bottomBoxesViewModel.Items.Count - 1];
                        var game = bottomBoxesViewModel?.SelectedBox?.Game;
                        if (game != null)
                        {
                            LedBlinky.ListChange(game.Platform);
                            LedBlinky.GameSelect(game);
                        }
                        bottomBoxesLastFocus = true;
                        return true;
                    }

                    if (!onlyDownPressed)
                        return false;
                    topBoxesViewModel.SelectedItem = null;
                    LedBlinky.ListChange(LedBlinkyListName);
                    return true;
                }

                // From the wheel, the top row is preferred. With a bottom box already focused
                // nothing happens and false is returned.
                if (bottomBoxesViewModel?.SelectedBox == null)
                {
                    if (usingTopBoxes && topBoxesViewModel?.Items?.Any() == true)
                    {
                        topBoxesViewModel.SelectedItem = topBoxesViewModel.Items[0];
                        var game = topBoxesViewModel?.SelectedBox?.Game;
                        if (game != null)
                        {
                            LedBlinky.ListChange(game.Platform);
                            LedBlinky.GameSelect(game);
                        }
                        return true;
                    }
                    if (usingBottomBoxes && bottomBoxesViewModel?.Items?.Any() == true)
                    {
                        bottomBoxesViewModel.SelectedItem = bottomBoxesViewModel.Items[0];
                        var game = bottomBoxesViewModel?.SelectedBox?.Game;
                        if (game != null)
                        {
                            LedBlinky.ListChange(game.Platform);
                            LedBlinky.GameSelect(game);
                        }
                        return true;
                    }
                }
            }
            else
                return TryMoveNext(held);
            return false;
        }

        /// <summary>
        /// In a horizontal wheel with no box focused, Left moves the wheel. A vertical wheel or a
        /// focused box leaves the handling to the base class.
        /// </summary>
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            if (bottomBoxesViewModel?.SelectedBox == null && topBoxesViewModel?.SelectedBox == null && !IsContinuous)
                return TryMovePrevious(held);
            return base.OnLeft(held, onlyLeftPressed);
        }

        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            if (bottomBoxesViewModel?.SelectedBox == null && topBoxesViewModel?.SelectedBox == null && !IsContinuous)
                return TryMoveNext(held);
            return base.OnRight(held, onlyRightPressed);
        }

        /// <summary>
        /// Uses the same 80 ms throttle on its own timestamp. changed is set inside the dispatched
        /// action and returned afterwards; it says whether the page move changed SelectedItem.
        /// </summary>
        public override bool OnPageDown()
        {
            if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                if (DateTime.Now.Subtract(lastPageDownTime).TotalMilliseconds < 80.0) return false;
            }
            lastPageDownTime = DateTime.Now;
            SetSelectorDirections(true);
            var changed = false;
            Threading.Invoke(new Action(() =>
            {
                FlowControl.PageDown();
                if (FlowControl.SelectedImageInfo != SelectedItem)
                {
                    SelectedItem = FlowControl.SelectedImageInfo;
                    changed = true;
                }
            }), DispatcherPriority.Input);
            return changed;
        }

        /// <summary>
        /// Mirror of OnPageDown for paging backward, with its own timestamp.
        /// </summary>
        public override bool OnPageUp()
        {
            if (!PluginHelper.StateManager.IsBigBoxInAttractMode)
            {
                if (DateTime.Now.Subtract(lastPageUpTime).TotalMilliseconds < 80.0) return false;
            }
            lastPageUpTime = DateTime.Now;
            SetSelectorDirections(false);
            var changed = false;
            Threading.Invoke(new Action(() =>
            {
                FlowControl.PageUp();
                if (FlowControl.SelectedImageInfo != SelectedItem)
                {
                    SelectedItem = FlowControl.SelectedImageInfo;
                    changed = true;
                }
            }), DispatcherPriority.Input);
            return changed;
        }

        /// <summary>
        /// Resolves the wheel image for one entry. A non-blank custom image type takes precedence
        /// over the regular image type.
        /// </summary>
        private static string GetImagePath(object name, object imageType, bool isPlaylist, bool isPlatformCategory, object customImageType)
        {
            var platformName = (string)name;

            if (isPlaylist)
            {
                // Playlists are found by a linear search on name, and a missing playlist gives a
                // null path.
                var platform = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == platformName);
                return !string.IsNullOrWhiteSpace((string)customImageType) ? platform?.GetCustomImagePath((string)customImageType) : platform?.GetBigBoxPlatformRandomImagePath((string)imageType);
            }

            if (isPlatformCategory)
            {
                // A category missing from the dictionary is replaced by a new one with the same
                // name so that an image path can still be looked up for it.
                if (!Root.DataManager.PlatformCategories.TryGetValue(platformName, out var cat))
                    cat = new PlatformCategory(platformName);
                return string.IsNullOrWhiteSpace((string)customImageType) ? ((Platform)cat).GetBigBoxPlatformRandomImagePath((string)imageType) : ((Platform)cat).GetCustomImagePath((string)customImageType);
            }

            // Plain platforms are read straight from the Platforms dictionary by name.
            return string.IsNullOrWhiteSpace((string)customImageType) ? (Root.DataManager.Platforms[platformName] as Platform)?.GetBigBoxPlatformRandomImagePath((string)imageType) : (Root.DataManager.Platforms[platformName] as Platform)?.GetCustomImagePath((string)customImageType);
        }

        /// <summary>
        /// Keeps SelectedItem in step when the wheel is scrolled with the mouse.
        /// </summary>
        private void FlowControl_IndexUpdatedFromMouse(object sender, EventArgs e)
        {
            SelectedItem = FlowControl.SelectedImageInfo;
        }

        /// <summary>
        /// The select sound plays only when OnEnter reports that it acted on the click.
        /// </summary>
        private void FlowControl_MouseClick(object sender, EventArgs e)
        {
            if (OnEnter())
                App.MainViewModel?.Sound?.PlaySelect();
        }

        /// <summary>
        /// Runs only once and only for explicit disposal. The flag is set first so that the
        /// FlowControl property returns null from then on. The control is disposed on the
        /// dispatcher, and collection is run afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed || !disposing)
                return;
            _disposed = true;
            base.Dispose(disposing);
            Threading.Invoke(new Action(() => _flowControl?.Dispose()), DispatcherPriority.Input);
            _flowControl = null;
            GarbageCollection.Process();
        }

        /// <summary>
        /// A control that has a cover factory counts as continuous if the factory is the wheel one.
        /// Without a factory, a single column counts as continuous. With no control, the value is
        /// left unset so a later read tries again.
        /// </summary>
        private void UpdateIsContinuous()
        {
            if (FlowControl == null)
                return;
            if (FlowControl.CoverFactory != null)
                _isContinuous = new bool?(FlowControl.CoverFactory is WheelCoverFactory);
            else
                _isContinuous = new bool?(FlowControl.Columns == 1);
        }
    }
}
