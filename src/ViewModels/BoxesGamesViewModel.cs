/*
 * Manages a horizontally scrolling row of game boxes, plus an alphabetical index row above it and
 * a separate menu-items list. The constructor creates a BoxListViewModel and subscribes to its
 * selection events: a game change updates the details and which boxes are displayed, and an index
 * change jumps the game selection to the matching title. Directional and enter input go to
 * whichever of the three lists is active. Left/right wrap around only when the input is not held,
 * up opens the index and down closes it. OnMoveNext and OnMovePrevious reuse OnRight and OnLeft,
 * and play a move sound only when a move actually happened.
 */
using Caliburn.Micro;
using System;
using System.Linq;
using System.Windows;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class BoxesGamesViewModel : GamesViewModelBase
    {
        /// <summary>
        /// The list is created here and both handlers are attached before any selection event can
        /// fire, so the first selection is already handled.
        /// </summary>
        public BoxesGamesViewModel(FilterType filterType, Unbroken.ValtaLor.Windows.Data.Platform platform) : base(filterType, platform)
        {
            gamesListViewModel = new BoxListViewModel();
            gamesListViewModel.SelectedItemChanged += OnSelectedItemChanged;
            gamesListViewModel.SelectedIndexChanged += OnSelectedIndexChanged;
        }

        public BoxListViewModel GamesListViewModel { get { return gamesListViewModel as BoxListViewModel; } }

        protected override GameViewModelBase GetNewGameViewModel(Unbroken.ValtaLor.Windows.Data.Game game)
        {
            return new BoxGameViewModel(game, this, GetImageType());
        }

        /// <summary>
        /// Moves the game selection to match the index entry the user moved to. The first selection
        /// is skipped so it doesn't override the starting game.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.InitialSelection == true)
            {
                return;
            }

            HorizontalMenuItemViewModel indexItem = gamesListViewModel.SelectedIndex as HorizontalMenuItemViewModel;
            // A null entry, the search glyph or the filter glyph leaves the game selection
            // unchanged; those entries only act on Enter.
            if (indexItem == null || indexItem.Text == "🔎" || indexItem.Text == "☷")
            {
            }
            else if (indexItem.Text == "★")
            {
                // The star entry selects the first item, or null when the list is empty.
                gamesListViewModel.SelectedItem = gamesListViewModel.Items.Count > 0 ? gamesListViewModel.Items[0] : null;
                NavigationInProgress = true;
            }
            else
            {
                // The first pass takes the first game in list order whose sort title compares at
                // or after the index text, ignoring case. When favourites are shown first,
                // favourites are skipped, so index "M" passes over a leading favourite "Zelda" and
                // reaches the non-favourite block.
                foreach (var game in gamesListViewModel.Items.OfType<BoxGameViewModel>().Where(game => (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst == false || game.Game.Favorite == false) && string.Compare(game.Game.SortTitleOrTitle, indexItem.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                {
                    gamesListViewModel.SelectedItem = game;
                    NavigationInProgress = true;
                    return;
                }
                // Reached only when the first pass found nothing, because that loop returns. This
                // pass accepts favourites too; if it also finds nothing, the selection stays where
                // it was.
                foreach (var game in gamesListViewModel.Items.OfType<BoxGameViewModel>().Where(game => string.Compare(game.Game.SortTitleOrTitle, indexItem.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                {
                    gamesListViewModel.SelectedItem = game;
                    NavigationInProgress = true;
                    break;
                }
            }
        }

        private void OnSelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            NotifyOfPropertyChange(() => SelectedGame);
            // Details load with no delay for the initial selection and with a delay of 850
            // otherwise.
            LoadSelectedGameDetails(e.InitialSelection == true ? 0 : 850);
            // Only show images for current page
            int pageNum = gamesListViewModel.Items.IndexOf(SelectedGameViewModel);

            // Only boxes within five positions of the selection are marked displayed. With the
            // selection at 12, items 7 to 17 show; if the selection isn't in the list, IndexOf
            // gives -1 and items 0 to 4 show.
            for (int i = 0; i < gamesListViewModel.Items.Count; i++)
                ((BoxGameViewModel)gamesListViewModel.Items[i]).IsDisplayed
                    = i >= pageNum - 5 && i <= pageNum + 5;
        }

        #region Bindings

        /// <summary>
        /// Opens the index when only up is pressed and it isn't already open. Returning true marks
        /// the input as handled.
        /// </summary>
        public override bool OnUp(bool held, bool onlyUpPressed)
        {
            if (onlyUpPressed == true && listViewModel != null && listViewModel.IndexActive == false)
            {
                var selectedGame = SelectedGame;

                if (selectedGame != null)
                {
                    PropertyChangedBase indexItem = null;

                    // A favourite shown in the favourites-first block maps to the star entry; any
                    // other game maps to the entry for the uppercased first letter of its sort
                    // title.
                    if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst && selectedGame.Favorite == true)
                    {
                        indexItem = listViewModel.Index.FirstOrDefault(i => (i as HorizontalMenuItemViewModel)?.Text == "★");
                    }
                    else
                    {
                        indexItem = listViewModel.Index.FirstOrDefault(i => (i as HorizontalMenuItemViewModel)?.Text == selectedGame.SortTitleOrTitle.Substring(0, 1).ToUpper());
                        // Titles with no letter entry, such as those starting with a digit, fall
                        // back to the "#" entry.
                        indexItem = indexItem ?? listViewModel.Index.FirstOrDefault(i => (i as HorizontalMenuItemViewModel)?.Text == "#");
                    }

                    if (indexItem != null)
                    {
                        listViewModel.OpenIndexTo(indexItem);
                        return true;
                    }
                }

                // With no selected game, or no matching entry, the index opens without choosing an
                // entry.
                listViewModel.IndexActive = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Closes the index when only down is pressed and it is open; otherwise the input is left
        /// unhandled.
        /// </summary>
        public override bool OnDown(bool held, bool onlyDownPressed)
        {
            if (onlyDownPressed == true && listViewModel != null && listViewModel.IndexActive == true)
            {
                listViewModel.IndexActive = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves back one position in whichever list is active. At the first position it wraps to
        /// the last, but only for a fresh press, so holding left stops at the start.
        /// </summary>
        public override bool OnLeft(bool held, bool onlyLeftPressed)
        {
            SetSelectorDirections(false);

            try
            {
                if (ListViewModel == menuItemsListViewModel && menuItemsListViewModel?.Items != null)
                {
                    int selctedItemIndex = menuItemsListViewModel.Items.IndexOf(SelectedMenuItem);

                    if (selctedItemIndex > 0)
                    {
                        menuItemsListViewModel.SelectedItem = menuItemsListViewModel.Items[selctedItemIndex - 1];
                        return true;
                    }
                    else if (held == false)
                    {
                        // With an empty list, IndexOf gives -1 and this reads Items[-1]; the
                        // resulting ArgumentOutOfRangeException is logged as ignored and the
                        // method returns false.
                        menuItemsListViewModel.SelectedItem = menuItemsListViewModel.Items[menuItemsListViewModel.Items.Count - 1];
                        return true;
                    }
                }
                else if (gamesListViewModel?.Items != null)
                {
                    if (gamesListViewModel.IndexActive == false)
                    {
                        int selectedGameIndex = gamesListViewModel.Items.IndexOf(SelectedGameViewModel);

                        if (selectedGameIndex > 0)
                        {
                            gamesListViewModel.SelectedItem = gamesListViewModel.Items[selectedGameIndex - 1];

                            this.NavigationDirection = new Point(-1, 0);
                            // The direction and progress flags are set for every game move,
                            // including the wrap to the end.
                            this.NavigationInProgress = true;

                            return true;
                        }
                        else if (held == false)
                        {
                            gamesListViewModel.SelectedItem = gamesListViewModel.Items[gamesListViewModel.Items.Count - 1];

                            this.NavigationDirection = new Point(-1, 0);
                            this.NavigationInProgress = true;

                            return true;
                        }
                    }
                    else
                    {
                        int selectedIndexIndex = gamesListViewModel.Index.IndexOf(gamesListViewModel.SelectedIndex);

                        if (selectedIndexIndex > 0)
                        {
                            // Changing SelectedIndex raises the index handler above, so the game
                            // selection follows the index.
                            gamesListViewModel.SelectedIndex = gamesListViewModel.Index[selectedIndexIndex - 1];
                            return true;
                        }
                        else if (held == false)
                        {
                            gamesListViewModel.SelectedIndex = gamesListViewModel.Index[gamesListViewModel.Index.Count - 1];
                            return true;
                        }
                    }
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Root.Logging.PublishIgnoredException(ex, null);
            }

            return false;
        }

        /// <summary>
        /// Mirror of OnLeft. At the last position it wraps to the first only when not held. An
        /// unselected game (IndexOf -1) moves to item 0.
        /// </summary>
        public override bool OnRight(bool held, bool onlyRightPressed)
        {
            SetSelectorDirections(true);

            try
            {
                if (ListViewModel == menuItemsListViewModel && menuItemsListViewModel?.Items != null)
                {
                    int selctedItemIndex = menuItemsListViewModel.Items.IndexOf(SelectedMenuItem);

                    if (selctedItemIndex < menuItemsListViewModel.Items.Count - 1)
                    {
                        menuItemsListViewModel.SelectedItem = menuItemsListViewModel.Items[selctedItemIndex + 1];
                        return true;
                    }
                    else if (held == false)
                    {
                        menuItemsListViewModel.SelectedItem = menuItemsListViewModel.Items[0];
                        return true;
                    }
                }
                else if (gamesListViewModel?.Items != null)
                {
                    if (gamesListViewModel.IndexActive == true)
                    {
                        int selectedIndexIndex = gamesListViewModel.Index.IndexOf(gamesListViewModel.SelectedIndex);

                        if (selectedIndexIndex < gamesListViewModel.Index.Count - 1)
                        {
                            gamesListViewModel.SelectedIndex = gamesListViewModel.Index[selectedIndexIndex + 1];
                            return true;
                        }
                        else if (held == false)
                        {
                            gamesListViewModel.SelectedIndex = gamesListViewModel.Index[0];
                            return true;
                        }
                    }
                    else
                    {
                        int selectedGameIndex = gamesListViewModel.Items.IndexOf(SelectedGameViewModel);

                        if (selectedGameIndex < gamesListViewModel.Items.Count - 1)
                        {
                            gamesListViewModel.SelectedItem = gamesListViewModel.Items[selectedGameIndex + 1];

                            this.NavigationDirection = new Point(1, 0);
                            this.NavigationInProgress = true;

                            return true;
                        }
                        else if (held == false)
                        {
                            gamesListViewModel.SelectedItem = gamesListViewModel.Items[0];

                            this.NavigationDirection = new Point(1, 0);
                            this.NavigationInProgress = true;

                            return true;
                        }
                    }
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Root.Logging.PublishIgnoredException(ex, null);
            }

            return false;
        }

        /// <summary>
        /// If the view hasn't finished loading, the request is recorded in gameDetailsDelayed and
        /// reported as handled. While that flag is set, further calls return false.
        /// </summary>
        public override bool ShowGameDetails()
        {
            if (gameDetailsDelayed == false)
            {
                if (loaded == false)
                {
                    gameDetailsDelayed = true;
                    return true;
                }

                if (SelectedGameViewModel?.Game == null)
                    return false;

                // Music and video are stopped before the details screen opens.
                Music.StopAndResumeBackground();
                OnMusicStopped();
                PauseVideo();

                App.MainViewModel.ShowGame(SelectedGameViewModel.Game, filterType, platform);

                return true;
            }

            return false;
        }

        public override bool OnEnter()
        {
            SetSelectorDirections(false);

            // Enter while the index is open always closes it. The search and filter glyphs also
            // open their popups; other entries need no further action because the game already
            // moved when the entry changed.
            if (gamesListViewModel.IndexActive == true)
            {
                if ((gamesListViewModel.SelectedIndex as HorizontalMenuItemViewModel)?.Text == "🔎")
                {
                    gamesListViewModel.IndexActive = false;
                    App.MainViewModel.ShowSearchPopup();
                    return true;
                }
                else if ((gamesListViewModel.SelectedIndex as HorizontalMenuItemViewModel)?.Text == "☷")
                {
                    gamesListViewModel.IndexActive = false;
                    App.MainViewModel.ShowFilterPopup(Filters);
                    return true;
                }
                else
                {
                    gamesListViewModel.IndexActive = false;
                    return true;
                }
            }

            if (SelectedGameViewModel?.Game != null)
            {
                // detailsInstance is cleared before leaving this view.
                detailsInstance = Guid.Empty;

                Music.StopAndResumeBackground();
                OnMusicStopped();
                PauseVideo();

                // When the theme setting skips the details screen, Enter launches the game
                // directly.
                if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().SkipGameDetailsScreen == false)
                {
                    App.MainViewModel.ShowGame(SelectedGameViewModel.Game, filterType, platform);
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

        #endregion

        /// <summary>
        /// Both overloads set the same image group on every item; the foreach cast requires every
        /// item to be a BoxGameViewModel.
        /// </summary>
        public override void RefreshGameImages()
        {
            if (gamesListViewModel?.Items != null)
            {
                string imageType = GetImageType();

                foreach (BoxGameViewModel g in gamesListViewModel.Items)
                    g.ImageGroup = imageType;
            }
        }

        protected override void RefreshGameImages(string imageType)
        {
            if (gamesListViewModel?.Items != null)
                foreach (BoxGameViewModel g in gamesListViewModel.Items)
                    g.ImageGroup = imageType;
        }

        /// <summary>
        /// OnRight is called with onlyRightPressed false, so OnMoveNext works the same whether or
        /// not other inputs are down. A sound plays only if the selection actually moved.
        /// </summary>
        public override void OnMoveNext(bool held)
        {
            if (OnRight(held, false))
            {
                // The global settings are used when there are no theme-specific settings; with
                // neither, the null-conditional checks below treat both flags as off.
                var boxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings()
                    ?? Root.DataManager.GetGlobalBigBoxSettings();

                // In attract mode, only PlayMoveInAttractMode decides, held or not. Outside it, a
                // held move needs PlayMoveWhileInputHeld, and a fresh move always plays.
                if (Root.StateManager.IsBigBoxInAttractMode)
                {
                    if (boxSettings?.PlayMoveInAttractMode == true)
                        App.MainViewModel.Sound.PlayMove(false);
                }
                else if (held)
                {
                    if (boxSettings?.PlayMoveWhileInputHeld == true)
                        App.MainViewModel.Sound.PlayMove(false);
                }
                else
                    App.MainViewModel.Sound.PlayMove(false);
            }
        }

        /// <summary>
        /// Same sound rules as OnMoveNext, with the attract-mode test inverted and placed second.
        /// </summary>
        public override void OnMovePrevious(bool held)
        {
            if (OnLeft(held, false))
            {
                var boxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings()
                    ?? Root.DataManager.GetGlobalBigBoxSettings();

                if (Root.StateManager.IsBigBoxInAttractMode == false)
                {
                    if (held == false)
                        App.MainViewModel.Sound.PlayMove(false);
                    else if (boxSettings?.PlayMoveWhileInputHeld == true)
                        App.MainViewModel.Sound.PlayMove(false);
                }
                else
                {
                    if (boxSettings?.PlayMoveInAttractMode == true)
                        App.MainViewModel.Sound.PlayMove(false);
                }
            }
        }
    }
}
