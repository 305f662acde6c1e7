/*
 * Game-list view models for a text-list layout. The three horizontal-wheel types add nothing to
 * the cover-flow base. TextGamesViewModel pairs a games list and its alphabetic index with a menu
 * list. Up and down move the selection in whichever list is active, wrapping to the other end only
 * on a fresh press, and play a move sound as the settings allow. Left opens the index at the
 * selected game's entry and right closes it. Choosing an index entry jumps to a matching game, and
 * choosing a game triggers a delayed details load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
	/// <summary>
	/// Only forwards the filter and platform to the cover-flow base; the two types below do the
	/// same on top of this one.
	/// </summary>
	public class HorizontalWheel1GamesViewModel : CoverFlowWithDetailsGamesViewModel
	{
		public HorizontalWheel1GamesViewModel(FilterType filterType, Platform platform)
			: base(filterType, platform)
		{
		}
	}

	public class HorizontalWheel2GamesViewModel : HorizontalWheel1GamesViewModel
	{
		public HorizontalWheel2GamesViewModel(FilterType filterType, Platform platform)
			: base(filterType, platform)
		{
		}
	}
	public class HorizontalWheel3GamesViewModel : HorizontalWheel1GamesViewModel
	{
		public HorizontalWheel3GamesViewModel(FilterType filterType, Platform platform)
			: base(filterType, platform)
		{
		}
	}

	public class TextGamesViewModel : GamesViewModelBase
	{
		/// <summary>
		/// Token of the latest scheduled reset; a queued reset clears the flag only if this still
		/// equals the token it captured.
		/// </summary>
		private Guid gameDetailsNavigationToken;
		private bool gameDetailsNavigationInProgress;

		public TextGamesViewModel(FilterType filterType, Platform platform)
			: base(filterType, platform)
		{
			// Handlers are attached here only when a platform is given; LoadDetails subscribes the
			// same two handlers.
			gamesListViewModel = new TextListViewModel();

			if (platform != null)
			{
				gamesListViewModel.SelectedIndexChanged += new EventHandler<SelectedItemChangedEventArgs>(OnSelectedIndexChanged);
				gamesListViewModel.SelectedItemChanged += new EventHandler<SelectedItemChangedEventArgs>(OnSelectedItemChanged);
			}
		}





		public bool GameDetailsNavigationInProgress
		{
			get => gameDetailsNavigationInProgress;
			set
			{
				// Notifies only on a real change, and clearing the flag also resets
				// NavigationDirection to (0,0), so the direction set by OnUp/OnDown lasts only
				// while the flag is set.
				if (value == gameDetailsNavigationInProgress)
					return;
				gameDetailsNavigationInProgress = value;
				NotifyOfPropertyChange<bool>((Expression<Func<bool>>)(() => GameDetailsNavigationInProgress));
				if (value)
					return;

				NavigationDirection = new Point(0.0, 0.0);
			}
		}


		private void OnSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
		{
			// The initial selection is not a user jump, so it is ignored.
			if (!e.InitialSelection)
			{
				MenuItemViewModel selectedIndexItem = gamesListViewModel.SelectedIndex as MenuItemViewModel;

				if (selectedIndexItem == null)
					return;

				if (selectedIndexItem.Text == "★")
				{
					// The star entry selects the first list item, or null when the list is empty.
					gamesListViewModel.SelectedItem = gamesListViewModel.Items.Count > 0 ? gamesListViewModel.Items[0] : null;
					NavigationInProgress = true;
				}
				else
				{
					// The search and grid entries leave the game selection unchanged.
					if (selectedIndexItem.Text == "🔎")
					{
						return;
					}
					else
					{
						if (selectedIndexItem.Text == "☷")
							return;
						// First pass: when the theme lists favourites first, favourites are
						// excluded, then it takes the first game whose sort title compares at or
						// after the entry text, ignoring case. Example: entry "M" over
						// "Asteroids", "Mario", "Zelda" picks "Mario".
						using (IEnumerator<TextGameViewModel> enumerator = gamesListViewModel.Items.OfType<TextGameViewModel>().Where<TextGameViewModel>((Func<TextGameViewModel, bool>)(game =>
						{

							if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst && game.Game.Favorite)
								return false;

							return string.Compare(game.Game.SortTitleOrTitle, selectedIndexItem.Text, StringComparison.CurrentCultureIgnoreCase) >= 0;

						})).GetEnumerator())
						{
							if (enumerator.MoveNext())
							{
								TextGameViewModel current = enumerator.Current;
								gamesListViewModel.SelectedItem = current;
								NavigationInProgress = true;
								return;
							}
						}
						// Fallback without the favourite exclusion; if no title sorts at or after
						// the entry, the selection stays as it was.
						using (IEnumerator<TextGameViewModel> enumerator = gamesListViewModel.Items.OfType<TextGameViewModel>().Where<TextGameViewModel>((Func<TextGameViewModel, bool>)(game => string.Compare(game.Game.SortTitleOrTitle, selectedIndexItem.Text, StringComparison.CurrentCultureIgnoreCase) >= 0)).GetEnumerator())
						{
							if (!enumerator.MoveNext())
								return;
							TextGameViewModel current = enumerator.Current;
							gamesListViewModel.SelectedItem = current;
							NavigationInProgress = true;
							return;
						}
					}
				}
			}
		}

		private void OnSelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
		{
			NotifyOfPropertyChange<Game>((Expression<Func<Game>>)(() => SelectedGame));
			NotifyOfPropertyChange<int>((Expression<Func<int>>)(() => SelectedItemIndex));
			// Passes 0 for the initial selection and 850 otherwise to LoadSelectedGameDetails.
			LoadSelectedGameDetails(e.InitialSelection ? 0 : 850);
		}

		protected override GameViewModelBase GetNewGameViewModel(Game game)
		{
			// OnSelectedIndexChanged finds games through OfType<TextGameViewModel>, so items must
			// be created here.
			return new TextGameViewModel(game);
		}

		public override void OnMoveNext(bool held)
		{
			// The sound plays only when OnDown really moved. Theme settings fall back to global
			// ones, and missing settings count as false. Attract mode needs PlayMoveInAttractMode,
			// held input needs PlayMoveWhileInputHeld, and a single press always plays.
			if (OnDown(held))
			{
				BigBoxSettings boxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
				if (Root.StateManager.IsBigBoxInAttractMode)
				{
					if (!(boxSettings?.PlayMoveInAttractMode == true))
						return;
					App.MainViewModel.Sound.PlayMove(false);
				}
				else if (held)
				{
					if (!(boxSettings?.PlayMoveWhileInputHeld == true))
						return;
					App.MainViewModel.Sound.PlayMove(false);
				}
				else
					App.MainViewModel.Sound.PlayMove(false);
			}
		}

		public override void OnMovePrevious(bool held)
		{
			// Same sound rules as OnMoveNext, applied to OnUp.
			if (OnUp(held))
			{
				BigBoxSettings boxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
				if (Root.StateManager.IsBigBoxInAttractMode)
				{
					if (!(boxSettings?.PlayMoveInAttractMode == true))
						return;
					App.MainViewModel.Sound.PlayMove(false);
				}
				else if (held)
				{
					if (!(boxSettings?.PlayMoveWhileInputHeld == true))
						return;
					App.MainViewModel.Sound.PlayMove(false);
				}
				else
					App.MainViewModel.Sound.PlayMove(false);
			}
		}
		private void ScheduleGameDetailsNavigationReset()
		{
			// Each call makes a new token, so only the last queued reset clears the flag after its
			// 400 ms sleep. Example: presses 100 ms apart make the first reset see a mismatched
			// token and exit, and the second clears the flag.
			Guid token = Guid.NewGuid();
			gameDetailsNavigationToken = token;
			Threading.Queue(() =>
			{
				System.Threading.Thread.Sleep(400);
				if (!(token == gameDetailsNavigationToken))
					return;

				GameDetailsNavigationInProgress = false;
			});
		}
		public override bool OnUp(bool held, bool onlyUpPressed = false)
		{
			// The menu list is handled first when it is the active list. Otherwise the games list
			// or its index is used. Up sets direction (0,1), and a held input stops at the top and
			// returns false instead of wrapping.
			SetSelectorDirections(false);
			try
			{
				if (ListViewModel == menuItemsListViewModel)
				{
					if (menuItemsListViewModel?.Items != null)
					{
						int num;
						// IndexOf gives -1 when nothing is selected; that is not > 0, so a fresh
						// press then jumps to the last entry.
						if ((num = menuItemsListViewModel.Items.IndexOf(SelectedMenuItem)) > 0)
						{
							menuItemsListViewModel.SelectedItem = menuItemsListViewModel.Items[num - 1];
							GameDetailsNavigationInProgress = true;
							NavigationDirection = new Point(0.0, 1.0);
							ScheduleGameDetailsNavigationReset();
							return true;
						}
						if (!held)
						{
							// On an empty list Count-1 is -1 and the indexer throws
							// ArgumentOutOfRangeException, which the catch logs before returning
							// false.
							menuItemsListViewModel.SelectedItem = menuItemsListViewModel.Items[menuItemsListViewModel.Items.Count - 1];
							GameDetailsNavigationInProgress = true;
							NavigationDirection = new Point(0.0, 1.0);
							ScheduleGameDetailsNavigationReset();
							return true;
						}
						return false;
					}
				}
				// Also reached when the menu list is active but has no items.
				if (gamesListViewModel?.Items != null)
				{
					if (!gamesListViewModel.IndexActive)
					{
						int num;
						if ((num = gamesListViewModel.Items.IndexOf(SelectedGameViewModel)) > 0)
						{
							gamesListViewModel.SelectedItem = gamesListViewModel.Items[num - 1];
							NavigationDirection = new Point(0.0, 1.0);
							NavigationInProgress = true;
							return true;
						}
						if (!held)
						{
							gamesListViewModel.SelectedItem = gamesListViewModel.Items[gamesListViewModel.Items.Count - 1];
							NavigationDirection = new Point(0.0, 1.0);
							NavigationInProgress = true;
							return true;
						}
					}
					else
					{
						int num;
						// With the index open, movement steps through index entries instead of
						// games.
						if ((num = gamesListViewModel.Index.IndexOf(gamesListViewModel.SelectedIndex)) > 0)
						{
							gamesListViewModel.SelectedIndex = gamesListViewModel.Index[num - 1];
							NavigationDirection = new Point(0.0, 1.0);
							NavigationInProgress = true;
							return true;
						}
						if (!held)
						{
							gamesListViewModel.SelectedIndex = gamesListViewModel.Index[gamesListViewModel.Index.Count - 1];
							NavigationDirection = new Point(0.0, 1.0);
							NavigationInProgress = true;
							return true;
						}
					}
				}
			}
			catch (ArgumentOutOfRangeException ex)
			{
				Root.Logging.PublishIgnoredException(ex);
			}
			return false;
		}

		public override bool OnDown(bool held, bool onlyDownPressed = false)
		{
			// Mirror of OnUp with direction (0,-1), wrapping from the last entry to the first.
			SetSelectorDirections(true);
			try
			{
				if (ListViewModel == menuItemsListViewModel)
				{
					if (menuItemsListViewModel?.Items != null)
					{
						int num;
						// With 5 items and the selection at 4, 4 < 4 fails, so a fresh press wraps
						// to item 0; a missing selection (-1) moves to item 0 directly.
						if ((num = menuItemsListViewModel.Items.IndexOf(SelectedMenuItem)) < menuItemsListViewModel.Items.Count - 1)
						{
							menuItemsListViewModel.SelectedItem = menuItemsListViewModel.Items[num + 1];
							GameDetailsNavigationInProgress = true;
							NavigationDirection = new Point(0.0, -1.0);
							ScheduleGameDetailsNavigationReset();
							return true;
						}
						if (!held)
						{
							menuItemsListViewModel.SelectedItem = menuItemsListViewModel.Items[0];
							GameDetailsNavigationInProgress = true;
							NavigationDirection = new Point(0.0, -1.0);
							ScheduleGameDetailsNavigationReset();
							return true;
						}
						return false;
					}
				}
				if (gamesListViewModel?.Items != null)
				{
					// With the index open, movement steps through index entries instead of games.
					if (gamesListViewModel.IndexActive)
					{
						int num;
						if ((num = gamesListViewModel.Index.IndexOf(gamesListViewModel.SelectedIndex)) < gamesListViewModel.Index.Count - 1)
						{
							gamesListViewModel.SelectedIndex = gamesListViewModel.Index[num + 1];
							NavigationDirection = new Point(0.0, -1.0);
							NavigationInProgress = true;
							return true;
						}
						if (!held)
						{
							gamesListViewModel.SelectedIndex = gamesListViewModel.Index[0];
							NavigationDirection = new Point(0.0, -1.0);
							NavigationInProgress = true;
							return true;
						}
					}
					else
					{
						int num;
						if ((num = gamesListViewModel.Items.IndexOf(SelectedGameViewModel)) < gamesListViewModel.Items.Count - 1)
						{
							gamesListViewModel.SelectedItem = gamesListViewModel.Items[num + 1];
							NavigationDirection = new Point(0.0, -1.0);
							NavigationInProgress = true;
							return true;
						}
						if (!held)
						{
							gamesListViewModel.SelectedItem = gamesListViewModel.Items[0];
							NavigationDirection = new Point(0.0, -1.0);
							NavigationInProgress = true;
							return true;
						}
					}
				}
			}
			catch (ArgumentOutOfRangeException ex)
			{
				Root.Logging.PublishIgnoredException(ex);
			}
			return false;
		}

		public override bool OnLeft(bool held, bool onlyLeftPressed = false)
		{
			// Acts only on a bare left press outside game details while the index is closed; a
			// null listViewModel returns false.
			if (onlyLeftPressed && !IsInGameDetails && (listViewModel != null && !listViewModel.IndexActive))
			{
				Game game = SelectedGame;

				if (game != null)
				{
					PropertyChangedBase item = null;
					// Favourites shown first open the index at the star entry. Other games open at
					// the upper-cased first letter of their sort title, or at "#" when no entry
					// has that letter.
					if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().ShowFavoritedGamesFirst && game.Favorite)
						item = listViewModel.Index.FirstOrDefault(i => {

							MenuItemViewModel found2 = i as MenuItemViewModel;
							return found2 != null && found2.Text == "★";

						});
					else
					{
						item = listViewModel.Index.FirstOrDefault(i =>
						{

							MenuItemViewModel found = i as MenuItemViewModel;
							return found != null && found.Text == game.SortTitleOrTitle.Substring(0, 1).ToUpper();

						})
						?? listViewModel.Index.FirstOrDefault(i => {

							MenuItemViewModel found3 = i as MenuItemViewModel;
							return found3 != null && found3.Text == "#";

						});
					}
					if (item != null)
					{
						listViewModel.OpenIndexTo(item);
						return true;
					}
				}
				// With no game or no matching entry, the index just opens at its current position.
				listViewModel.IndexActive = true;
				return true;
			}
			return false;
		}

		public override bool OnRight(bool held, bool onlyRightPressed = false)
		{
			// Right only closes an open index and returns true; otherwise it is not consumed.
			if (onlyRightPressed && listViewModel != null && listViewModel.IndexActive)
			{
				listViewModel.IndexActive = false;
				return true;
			}
			return false;
		}



		public void LoadDetails()
		{
			// Runs only when this is the active non-popup view. It then subscribes both selection
			// handlers and loads details with 850.
			if (App.MainViewModel.NonPopupActiveViewModel != this)
				return;
			gamesListViewModel.SelectedIndexChanged += new EventHandler<SelectedItemChangedEventArgs>(OnSelectedIndexChanged);
			gamesListViewModel.SelectedItemChanged += new EventHandler<SelectedItemChangedEventArgs>(OnSelectedItemChanged);
			LoadSelectedGameDetails(850);
		}
	}
}
