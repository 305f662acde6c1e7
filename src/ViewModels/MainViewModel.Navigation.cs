/*
 * Turns menu and controller input into screen changes for the main view model. The ShowGames,
 * ShowGame and ShowGameDirectly entry points build a games view model, make it active or show or
 * swap it in, and queue its Init through Threading so loading runs after the switch. Popup openers
 * pause the filters video, the current games video and music, then defer the popup to the
 * dispatcher at Input priority. The enter, escape, page and direction handlers send input to the
 * secondary popup first, then the main popup, and only when neither exists to navigationManager or
 * the active view model, playing a sound when the target reports the input handled. Theme and view
 * switches capture the old list's state, store the new choice, then reopen the same list through
 * ShowGames or the filters screens.
 */
using Caliburn.Micro;

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Audio;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.BigBox.Views;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Native;
using Unbroken.ValtaLor.Windows.Transitions;
using Unbroken.ValtaLor.Properties;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
	public partial class MainViewModel : PropertyChangedBase, IBigBoxMainViewModel
	{
		/// <summary>
		/// Opens a search-type games list with no platform. ActivePlaylist is cleared, sounds are
		/// initialized with filters cast to PlatformBase (null when it is not one), and the view
		/// model is assigned to ActiveViewModel directly instead of going through ShowViewModel.
		/// Init receives a null query as an empty string in one argument and as null in the next.
		/// </summary>
		public void ShowGames(string query, Playlist filters)
		{
			ActivePlaylist = null;
			PauseFiltersVideo();

			// LED Blinky
			LedBlinky.ListChange(Root.DataManager.Settings.LedBlinkyUseAdvanced ? (filters as IPlatform)?.Name : null);

			// create the new view model
			var viewModel = GetGamesView(FilterType.Search, null);

			// preload sounds
			Sound?.InitializeSounds(filters as PlatformBase);

			// The view model is active before its Init has run; the queued work fills it later
			// and, for a TextGamesViewModel, also loads its details.
			ActiveViewModel = viewModel;

			// queue re-scanning games which require scan to be complete
			Threading.Queue(() => { viewModel.Init(FilterType.Search, query ?? string.Empty, query, filters); (viewModel as TextGamesViewModel)?.LoadDetails(); });
		}

		/// <summary>
		/// Passes swap as true when a games list is already on screen, so moving between platforms
		/// from a games list goes through SwapViewModel instead of ShowViewModel. platform must be
		/// a Platform: the cast gives null otherwise, and the overload below reads platform.Name.
		/// </summary>
		public void ShowGames(IPlatform platform)
		{
			ShowGames(
				platform as Platform,
				null,
				null,
				ActiveViewModel is GamesViewModelBase
			);
		}

		/// <summary>
		/// ActivePlaylist is set only when platform is a Playlist and is cleared for any other
		/// platform; the type text built below labels the screen for ShowViewModel or
		/// SwapViewModel.
		/// </summary>
		public void ShowGames(Platform platform, string query, Playlist filters, bool swap = false)
		{
			// set an active platform
			ActivePlaylist = platform as Playlist;

			// recalc view
			PauseFiltersVideo();

			// LED Blinky
			LedBlinky.ListChange(platform.Name);

			// create the new view model
			var viewModel = GetGamesView(FilterType.Platform, platform);
			var playlist = platform as Playlist;
			// Example: a Playlist named "Favorites" gives "Playlist - Favorites"; a
			// PlatformCategory gives "Platform Category - " plus its name; any other platform
			// named "Arcade Set" with ScrapeAs "Arcade" gives "Platform - Arcade", and with blank
			// ScrapeAs gives "Platform - Arcade Set".
			var type =
				playlist != null ?
				$"Playlist - {playlist.Name}" :
				(
					platform as PlatformCategory != null ?
					$"Platform Category - {(platform as PlatformCategory).Name}" :
					$"Platform - {(!string.IsNullOrWhiteSpace(platform.ScrapeAs) ? platform.ScrapeAs : platform.Name)}"
				);

			// set game listing screen
			if (!swap)
				ShowViewModel(viewModel, false, type);
			else
				SwapViewModel(viewModel, type);

			// queue re-scanning games which require scan to be complete
			Threading.Queue(() => viewModel.Init(platform, query, filters));
		}

		/// <summary>
		/// Opens one game's details as a search-type text list. The platform is looked up from
		/// game.Platform; when the lookup fails, other stays null and Init receives a null
		/// platform. DirectToGame is set before the view model is made active and before Init is
		/// queued.
		/// </summary>
		internal void ShowGameDirectly(Game game, ChildViewModelBase returnViewModel)
		{
			// ensure the platform is always loaded
			Root.DataManager.Platforms.TryGetValue(game.Platform, out var other);
			PauseFiltersVideo();

			// create the new view model
			var viewModel = new TextGamesViewModel(
				FilterType.Search,
				null
			);

			viewModel.DirectToGame = true;
			ActiveViewModel = viewModel;

			// queue re-scanning games which require scan to be complete
			Threading.Queue(() => { viewModel.Init(game, other as Platform); viewModel.LoadDetails(); });
		}

		/// <summary>
		/// Delegates with a null platform, so the overload below looks the platform up from
		/// game.Platform.
		/// </summary>
		public void ShowGame(
			IGame game,
			FilterType filterType)
		{
			ShowGame(game, filterType, null);
		}

		/// <summary>
		/// Same flow as ShowGameDirectly, but it keeps the caller's filterType and only looks the
		/// platform up when none is given. The casts in the queued work give null when game is not
		/// a Game or platform is not a Platform.
		/// </summary>
		public void ShowGame(
			IGame game,
			FilterType filterType,
			PlatformBase platform)
		{
			// ensure the platform is always loaded
			if (platform == null)
				Root.DataManager.Platforms.TryGetValue(game.Platform, out platform);

			// recalc view
			PauseFiltersVideo();

			// create the new view model
			var viewModel = new TextGamesViewModel(
				filterType,
				null
			);

			viewModel.DirectToGame = true;
			ActiveViewModel = viewModel;

			// queue re-scanning games which require scan to be complete
			Threading.Queue(() => { viewModel.Init(game as Game, platform as Platform); viewModel.LoadDetails(); });
		}

		public void ShowFilterPopup(Playlist filters)
		{
			// In attract mode this only logs a warning with the active view type and the current
			// stack; the popup still opens.
			if (Root.StateManager.IsBigBoxInAttractMode)
				Root.Logging?.PublishWarning($"Filter opened during attract mode!\n\nCurrent View: {ActiveViewModel.GetType().Name}\n{new StackTrace()}");

			// recalc view
			PauseFiltersVideo();

			(ActiveViewModel as GamesViewModelBase)?.PauseVideo();
			// These pauses run at once on the calling thread, while the popup itself waits for the
			// Input-priority dispatch below; the filter popup hands its resulting filters to
			// ApplyFilters.
			Music.StopAndResumeBackground();

			// before running our show popup logic, dispatch to UI thread
			// this allows screen animations that change the currently active
			//	view model to finish and for the popup manager to manage the
			//	correct popup type
			Threading.Invoke(() => ShowPopup(new FilterPopupViewModel(filters, ApplyFilters)), DispatcherPriority.Input);
		}

		/// <summary>
		/// Uses the same pauses and deferred dispatch as ShowFilterPopup; ShowKeyboard passes the
		/// typed text to onFinished.
		/// </summary>
		public void ShowOnScreenKeyboard(string text, Action<string> onFinished)
		{
			// recalc view
			PauseFiltersVideo();

			(ActiveViewModel as GamesViewModelBase)?.PauseVideo();
			Music.StopAndResumeBackground();

			// before running our show popup logic, dispatch to UI thread
			// this allows screen animations that change the currently active
			//	view model to finish and for the popup manager to manage the
			//	correct popup type
			Threading.Invoke(() => ShowKeyboard(text, onFinished), DispatcherPriority.Input);
		}

		/// <summary>
		/// Opens an empty keyboard whose final text goes to Search, which does nothing for empty
		/// text.
		/// </summary>
		public void ShowSearchPopup()
		{
			// recalc view
			PauseFiltersVideo();

			(ActiveViewModel as GamesViewModelBase)?.PauseVideo();
			Music.StopAndResumeBackground();

			// before running our show popup logic, dispatch to UI thread
			// this allows screen animations that change the currently active
			//	view model to finish and for the popup manager to manage the
			//	correct popup type
			Threading.Invoke(() => ShowKeyboard(string.Empty, Search), DispatcherPriority.Input);
		}

		/// <summary>
		/// Opens the on-screen keyboard; its Done key hands the typed text to onFinished.
		/// </summary>
		private void ShowKeyboard(string text, Action<string> onFinished)
		{
			var keyboard = new KeyboardViewModel(text);
			// The handler reads keyboard.Text when Done fires, not when it is attached, so
			// onFinished gets the text as typed.
			keyboard.Done += (sender, e) => onFinished(keyboard.Text);
			ShowPopup(keyboard);
		}

		/// <summary>
		/// Unlike the other popups, this pauses nothing and shows its result through
		/// SecondaryPopupViewModel. The input handlers check that property before PopupViewModel,
		/// so this box gets input ahead of any main popup.
		/// </summary>
		public void ShowSecondaryTextPopup(string text, Action<string> doneAction)
		{
			// before running our show popup logic, dispatch to UI thread
			// this allows screen animations that change the currently active
			//	view model to finish and for the popup manager to manage the
			//	correct popup type
			Threading.Invoke(
				() =>
				{
					// The title is the search label, the button text is a fixed "OK", and text
					// fills the box at the start.
					var viewModel = new TextBoxPopupViewModel(
						Strings.LabelSearchBigBox,
						"OK",
						text
					);

					// reset input prompt
					Root.Controllers?.RefreshInput();

					// doneAction gets viewModel.Text as it stands when Closed fires, after input
					// is refreshed again.
					viewModel.Closed +=
						vm =>
						{
							// reset input prompt
							Root.Controllers?.RefreshInput();

							doneAction(viewModel.Text);
						};

					// Assigned only after the Closed handler is attached, so the handler is in
					// place once the popup is exposed.
					SecondaryPopupViewModel = viewModel;
				},
				DispatcherPriority.Input
			);
		}

		/// <summary>
		/// The filter popup's result replaces the filters of the games list on screen, keeping its
		/// search, in the same way Search keeps the filters.
		/// </summary>
		private void ApplyFilters(Playlist filters)
		{
			// Example cases: with no games list active, the filters start a search with no query;
			// a platform list keeps its platform and search; any other games list keeps its filter
			// type, name and search. Both of the last two pass swap as true, so the current list
			// is replaced.
			var games = ActiveViewModel as GamesViewModelBase;
			if (games == null)
				ShowGames(null, filters);
			else if (games.FilterType == FilterType.Platform)
				ShowGames(games.Platform, games.SearchQuery, filters, true);
			else
				ShowGames(games.FilterType, games.Name, games.SearchQuery, filters, true);
		}

		public void Search(string query)
		{
			// A null or empty query leaves the current screen as it is.
			if (String.IsNullOrEmpty(query))
				return;

			// A games list on screen keeps its filters and its platform or name, and only the
			// query changes. These calls pass no swap argument, unlike ApplyFilters.
			var games = ActiveViewModel as GamesViewModelBase;
			if (games != null)
			{
				if (games.FilterType == FilterType.Platform)
					ShowGames(games.Platform, query, games.Filters);
				else
					ShowGames(games.FilterType, games.Name, query, games.Filters);
				return;
			}

			// With no games list active, the query starts a search with no filters.
			ShowGames(query, null);
		}

		public void OnEnter()
		{
			// The secondary popup takes input before the main popup. Once either exists,
			// navigationManager is not consulted, even when the popup does not handle the key.
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnEnter())
					Sound?.PlaySelect();
				return;
			}

			// Forward is set only after navigationManager reports the enter handled; transition
			// selectors of any other type are left as they are.
			if (navigationManager.OnEnter())
			{
				var swappableTransition = m_TransitionSelector as ForwardBackwardTransitionSelector;
				if (swappableTransition != null)
					swappableTransition.Forward = true;

				Sound?.PlaySelect();
			}
		}

		/// <summary>
		/// Mirrors OnEnter for escape: popups get OnEscape(false), and after navigationManager
		/// handles it, Forward is set to false before the back sound.
		/// </summary>
		public void OnEscape()
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnEscape(false))
					Sound?.PlayBack();
				return;
			}

			if (navigationManager.OnEscape(false))
			{
				var swappableTransition = m_TransitionSelector as ForwardBackwardTransitionSelector;
				if (swappableTransition != null)
					swappableTransition.Forward = false;

				Sound?.PlayBack();
			}
		}

		/// <summary>
		/// Unlike OnEscape(), this sends input to the active view model instead of
		/// navigationManager and sets Forward to false before knowing whether the escape is
		/// handled. A popup's result is ignored, so no back sound plays for it. OnPluginEscape is
		/// tried first, and OnEscape(held) runs only when it returns false.
		/// </summary>
		public void OnEscape(bool held)
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				viewModel.OnEscape(held);
				return;
			}

			var activeViewModel = ActiveViewModel;
			if (activeViewModel != null)
			{
				var swappableTransition = m_TransitionSelector as ForwardBackwardTransitionSelector;
				if (swappableTransition != null)
					swappableTransition.Forward = false;

				if (activeViewModel.OnPluginEscape() || activeViewModel.OnEscape(held))
					Sound?.PlayBack();
				return;
			}
		}

		public void OnExit()
		{
			new ExitMenuAction(null).OnEnter();
		}

		public void KillControllerThread()
		{
			// m_ControllerLoopId is replaced only while m_ControllerThread exists and is running. When it
			// is null or finished, nothing changes.
			if (m_ControllerThread?.IsAlive == true)
				m_ControllerLoopId = Guid.NewGuid();
		}

		public void OnFlipBox()
		{
			// The theme's Use3dModelImageView must be exactly true to rotate models. When it is
			// false or there are no theme settings, FlipBox goes to whichever games or filters
			// list is active.
			if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings()?.Use3dModelImageView != true)
			{
				(ActiveViewModel as GamesViewModelBase)?.FlipBox();
				(ActiveViewModel as FiltersViewModelBase)?.FlipBox();
			}
			else
			{
				new RotateModelsMenuAction().OnEnter();
			}
		}

		/// <summary>
		/// These actions reach the active view only when it is a games or filters list; on any
		/// other screen they do nothing and play no sound.
		/// </summary>
		public void OnPlay()
		{
			(ActiveViewModel as GamesViewModelBase)?.Play();
			(ActiveViewModel as FiltersViewModelBase)?.Play();
		}

		public void OnPlayMusic()
		{
			(ActiveViewModel as GamesViewModelBase)?.PlayMusic();
			(ActiveViewModel as FiltersViewModelBase)?.PlayMusic();
		}

		public void OnViewImages()
		{
			(ActiveViewModel as GamesViewModelBase)?.ViewImagesFullscreen();
			(ActiveViewModel as FiltersViewModelBase)?.ViewImages();
		}

		public void OnViewModel()
		{
			(ActiveViewModel as GamesViewModelBase)?.ViewFlowModelFullscreen();
			(ActiveViewModel as FiltersViewModelBase)?.ViewModel();
		}

		public void OnVolumeDown()
		{
			NativeMethods.VolumeDown();
		}

		public void OnVolumeUp()
		{
			NativeMethods.VolumeUp();
		}

		/// <summary>
		/// Unlike the arrow handlers, these skip popups and navigationManager, move the active list
		/// directly and play no sound.
		/// </summary>
		public void OnMovePrevious()
		{
			(ActiveViewModel as FiltersViewModelBase)?.
				OnMovePrevious(false);

			(ActiveViewModel as GamesViewModelBase)?.
				OnMovePrevious(false);
		}

		public void OnMoveNext()
		{
			(ActiveViewModel as FiltersViewModelBase)?.
				OnMoveNext(false);
			(ActiveViewModel as GamesViewModelBase)?.
				OnMoveNext(false);
		}

		public void OnPageDown()
		{
			// Plugin handlers run first, and the built-in one runs only when they return false; if
			// either handles the key, the move sound plays.
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginPageDown() || viewModel.OnPageDown())
					Sound?.PlayMove();
				return;
			}

			if (!navigationManager.OnPageDown())
				return;
			
			Sound?.PlayMove();
		}

		public void OnPageUp()
		{
			// Uses the same order and sound rule as OnPageDown.
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginPageUp() || viewModel.OnPageUp())
					Sound?.PlayMove();
				return;
			}

			if (!navigationManager.OnPageUp())
				return;

			Sound?.PlayMove();
		}

		/// <summary>
		/// onlyUpPressed is passed through unchanged, and the false argument marks a single press,
		/// unlike the held variant below.
		/// </summary>
		public void OnUp(bool onlyUpPressed)
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginUp(false) || viewModel.OnUp(false, onlyUpPressed))
					Sound?.PlayMove();
				return;
			}

			if (navigationManager.OnUp(false, onlyUpPressed))
				Sound?.PlayMove();
		}

		/// <summary>
		/// Popups play the move sound whenever a held move is handled. For navigationManager, theme
		/// settings are read first and global settings when the theme has none; outside attract
		/// mode PlayMoveWhileInputHeld decides, and in attract mode PlayMoveInAttractMode decides.
		/// Example: in attract mode with PlayMoveInAttractMode false, a held move is silent even
		/// when PlayMoveWhileInputHeld is true.
		/// </summary>
		public void OnUpHeld(bool onlyUpPressed)
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginUp(true) || viewModel.OnUp(true, onlyUpPressed))
					Sound?.PlayMove();
				return;
			}

			if (navigationManager.OnUp(true, onlyUpPressed))
			{
				var bigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
				if (!Root.StateManager.IsBigBoxInAttractMode)
				{
					if (bigBoxSettings?.PlayMoveWhileInputHeld == true)
						App.MainViewModel.Sound.PlayMove();
				}
				else
				{
					if (bigBoxSettings?.PlayMoveInAttractMode == true)
					{
						App.MainViewModel.Sound.PlayMove();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same routing and plugin-first order as OnUp.
		/// </summary>
		public void OnDown(bool onlyDownPressed)
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginDown(false) || viewModel.OnDown(false, onlyDownPressed))
					Sound?.PlayMove();
				return;
			}

			if (navigationManager.OnDown(false, onlyDownPressed))
				Sound?.PlayMove();
		}

		/// <summary>
		/// Uses the same sound rules for held input as OnUpHeld.
		/// </summary>
		public void OnDownHeld(bool onlyDownPressed)
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginDown(true) || viewModel.OnDown(true, onlyDownPressed))
					Sound?.PlayMove();
				return;
			}

			if (navigationManager.OnDown(true, onlyDownPressed))
			{
				var bigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
				if (!Root.StateManager.IsBigBoxInAttractMode)
				{
					if (bigBoxSettings?.PlayMoveWhileInputHeld == true)
						App.MainViewModel.Sound.PlayMove();
				}
				else
				{
					if (bigBoxSettings?.PlayMoveInAttractMode == true)
					{
						App.MainViewModel.Sound.PlayMove();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same routing and plugin-first order as OnUp.
		/// </summary>
		public void OnLeft(bool onlyLeftPressed)
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginLeft(false) || viewModel.OnLeft(false, onlyLeftPressed))
					Sound?.PlayMove();
				return;
			}

			if (navigationManager.OnLeft(false, onlyLeftPressed))
				Sound?.PlayMove();
		}

		/// <summary>
		/// Uses the same sound rules for held input as OnUpHeld.
		/// </summary>
		public void OnLeftHeld(bool onlyLeftPressed)
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginLeft(true) || viewModel.OnLeft(true, onlyLeftPressed))
					Sound?.PlayMove();
				return;
			}

			if (navigationManager.OnLeft(true, onlyLeftPressed))
			{
				var bigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
				if (!Root.StateManager.IsBigBoxInAttractMode)
				{
					if (bigBoxSettings?.PlayMoveWhileInputHeld == true)
						App.MainViewModel.Sound.PlayMove();
				}
				else
				{
					if (bigBoxSettings?.PlayMoveInAttractMode == true)
					{
						App.MainViewModel.Sound.PlayMove();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same routing and plugin-first order as OnUp.
		/// </summary>
		public void OnRight(bool onlyRightPressed)
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginRight(false) || viewModel.OnRight(false, onlyRightPressed))
					Sound?.PlayMove();
				return;
			}

			if (!navigationManager.OnRight(false, onlyRightPressed))
				return;

			Sound?.PlayMove();
		}

		/// <summary>
		/// Uses the same sound rules for held input as OnUpHeld.
		/// </summary>
		public void OnRightHeld(bool onlyRightPressed)
		{
			var viewModel = SecondaryPopupViewModel ?? PopupViewModel;
			if (viewModel != null)
			{
				if (viewModel.OnPluginRight(true) || viewModel.OnRight(true, onlyRightPressed))
					Sound?.PlayMove();
				return;
			}

			if (navigationManager.OnRight(true, onlyRightPressed))
			{
				var bigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings() ?? Root.DataManager.GetGlobalBigBoxSettings();
				if (!Root.StateManager.IsBigBoxInAttractMode)
				{
					if (bigBoxSettings?.PlayMoveWhileInputHeld == true)
						App.MainViewModel.Sound.PlayMove();
				}
				else
				{
					if (bigBoxSettings?.PlayMoveInAttractMode == true)
					{
						App.MainViewModel.Sound.PlayMove();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Acts only on a loaded games list. Its last game is saved, its timer stopped and its
		/// video disposed, and its platform, name, search, filter type and filters are captured
		/// before the theme changes, because the list is reopened from those values.
		/// </summary>
		public void OnSwitchGamesTheme(string theme)
		{
			if (ActiveViewModel is GamesViewModelBase oldViewModel && oldViewModel.IsLoaded)
			{
				oldViewModel.SaveLastGame();
				oldViewModel.StopTimer();
				Music.StopAndResumeBackground();

				// done to stop videos from resetting elsewhere
				oldViewModel.DisposeVideo(true);

				// Save previous game state
				var platform = oldViewModel.Platform;
				var name = oldViewModel.Name;
				var search = oldViewModel.SearchQuery;
				var filterType = oldViewModel.FilterType;
				var filters = oldViewModel.Filters;

				// reload settings/platforms/playlists and set new theme
				if (filterType == FilterType.Platform && platform != null)
				{
					// The platform or playlist keeps its own theme, which ShowGames below reads.
					platform.BigBoxTheme = theme;
					// A platform list stores the theme on its platform and saves it in the
					// background; any other list clears BigBoxThemeOverride and changes the global
					// theme instead.
					Root.DataManager.BackgroundReloadSave(() => platform.Save());
				}
				else
				{
					Root.BigBoxThemeOverride = null;
					// Set at once too, so the view reopened below already uses the new theme.
					Root.DataManager.GetGlobalBigBoxSettings().Theme = theme;
					// The background action assigns the same theme again as part of the reload and
					// save.
					Root.DataManager.BackgroundReloadSave(() => Root.DataManager.GetGlobalBigBoxSettings().Theme = theme);
				}


				// switch to new view by going through main menu
				if (filterType == FilterType.Platform)
				{
					// A platform list without a platform, or a non-search list without a name, is
					// not reopened here.
					if (platform != null)
						ShowGames(platform, search, filters, true);
				}
				else if (!String.IsNullOrEmpty(name) || filterType == FilterType.Search)
					ShowGames(filterType, name, search, filters, true);
			}
		}

		/// <summary>
		/// Offers only the games views that the current theme lists and BigBoxGamesListViews also
		/// knows, keyed by view id, with the theme's GamesListView preselected. Nothing happens
		/// while a text list is showing game details.
		/// </summary>
		public void OnSwitchGamesView()
		{
			if (ActiveViewModel is GamesViewModelBase viewModel && viewModel.IsLoaded)
			{
				if ((viewModel as TextGamesViewModel)?.IsInGameDetails == true)
					return;

				var currentTheme = Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme);
				var viewIds = currentTheme.GetAllGamesViews();
				var matchingOptions = new Dictionary<string, string>();

				foreach (var kvp in BigBoxGamesListViews.GetDictionary())
				{
					if (viewIds.Contains(kvp.Key))
						matchingOptions.Add(kvp.Key, kvp.Value);
				}

				string type = null;
				var platform = viewModel.Platform;
				var filterType = viewModel.FilterType;
				// Example: with RememberViewForEachPlatform on and a platform list for "Arcade",
				// the popup title names "Arcade"; otherwise it names the current theme.
				if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberViewForEachPlatform && filterType == FilterType.Platform && platform != null)
					type = platform.Name;
				else
					type = Root.CurrentBigBoxTheme;

				
				var popup = new SelectOptionPopupViewModel<string>(
					String.Format(Strings.LabelSelectNewViewFor, type),
					ep => SwitchThemeFinished(viewModel, currentTheme, ep),
					matchingOptions,
					currentTheme.GamesListView
				);

				ShowPopup(popup);
			}
		}

		/// <summary>
		/// The old list is saved, stopped and has its video disposed here, only after a choice is
		/// made, and its state is captured for reopening.
		/// </summary>
		void SwitchThemeFinished(GamesViewModelBase oldViewModel, ThemeSettings currentThemeSettings, string nextViewId)
		{
			// hide popup menu
			HidePopup();
			oldViewModel.SaveLastGame();
			oldViewModel.StopTimer();
			Music.StopAndResumeBackground();

			// done to stop videos from resetting elsewhere
			oldViewModel.DisposeVideo(true);

			// Save previous game state
			var platform = oldViewModel.Platform;
			var name = oldViewModel.Name;
			var search = oldViewModel.SearchQuery;
			var filterType = oldViewModel.FilterType;
			var filters = oldViewModel.Filters;
			// A null id steps to the view after the current one. The current one is the platform's
			// BigBoxView when views are remembered per platform and it has one, and the theme's
			// GamesListView otherwise.
			if (nextViewId == null)
			{
				if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberViewForEachPlatform && filterType == FilterType.Platform && platform != null && !String.IsNullOrEmpty(platform.BigBoxView))
					nextViewId = currentThemeSettings.GetNextGamesListView(platform.BigBoxView);
				else
					nextViewId = currentThemeSettings.GetNextGamesListView(currentThemeSettings.GamesListView);
			}
			// The choice is stored on the platform when views are remembered per platform.
			// Otherwise it goes to the theme-specific settings, whose cache is emptied after
			// saving so that later reads load the new GamesListView.
			if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().RememberViewForEachPlatform && filterType == FilterType.Platform && platform != null)
			{
				// Set at once, so the ShowGames below already opens the chosen view.
				platform.BigBoxView = nextViewId;
				Root.DataManager.BackgroundReloadSave(() => platform.Save());
			}
			else
			{
				var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
				settings.GamesListView = nextViewId;
				Root.DataManager.SaveThemeSpecificBigBoxSettings(Root.CurrentBigBoxTheme, settings);
				Root.DataManager.EmptyBigBoxThemeSpecificSettingsCache();
			}

			// switch to new view by going through main menu
			if (filterType == FilterType.Platform)
			{
				if (platform != null)
					ShowGames(platform, search, filters, true);
			}
			else if (!String.IsNullOrEmpty(name) || filterType == FilterType.Search)
				ShowGames(filterType, name, search, filters, true);
		}

		/// <summary>
		/// For a loaded filters screen, saves its selected child, stops its timer and music, and
		/// sets the global theme. It then reopens the same kind of screen: playlists when
		/// PlaylistsOnly is set, platform categories when UsePlatformCategories is set, and
		/// platforms otherwise.
		/// </summary>
		public void OnSwitchFiltersTheme(string theme)
		{
			if (ActiveViewModel is FiltersViewModelBase viewModel && viewModel.IsLoaded)
			{
				viewModel.SaveLastSelectedChild();
				viewModel.StopTimer();

				Music.StopAndResumeBackground();

				Root.BigBoxThemeOverride = null;
				// Set at once too, so the view reopened below already uses the new theme.
				Root.DataManager.GetGlobalBigBoxSettings().Theme = theme;
				Root.DataManager.BackgroundReloadSave(() => Root.DataManager.GetGlobalBigBoxSettings().Theme = theme);

				if (viewModel.PlaylistsOnly)
					ShowPlaylists(true);
				else if (viewModel.UsePlatformCategories)
					ShowPlatformCategories(true);
				else
					ShowPlatforms(true);
			}
		}

		/// <summary>
		/// No IsLoaded check is made here; any discover page is reopened under the new theme.
		/// </summary>
		public void OnSwitchDiscoverTheme(string theme)
		{
			if (ActiveViewModel is DiscoveryPageViewModel)
			{
				Music.StopAndResumeBackground();

				Root.BigBoxThemeOverride = null;
				// Set at once too, so the view reopened below already uses the new theme.
				Root.DataManager.GetGlobalBigBoxSettings().Theme = theme;
				Root.DataManager.BackgroundReloadSave(() => Root.DataManager.GetGlobalBigBoxSettings().Theme = theme);

				ShowDiscoverPage(true);
			}
		}

		/// <summary>
		/// Unlike OnSwitchGamesView, the filters screen saves its selection and stops its timer and
		/// music before the popup opens, and the title always names the current theme.
		/// </summary>
		public void OnSwitchPlatformsView()
		{
			if (ActiveViewModel is FiltersViewModelBase viewModel && viewModel.IsLoaded)
			{
				viewModel.SaveLastSelectedChild();
				viewModel.StopTimer();
				Music.StopAndResumeBackground();

				var themeSettings = Root.DataManager.GetThemeSettings(Root.CurrentBigBoxTheme);
				var viewIds = themeSettings.GetAllPlatformViews();
				var matchingOptions = new Dictionary<string, string>();

				foreach (var kvp in BigBoxPlatformsListViews.GetDictionary())
				{
					if (viewIds.Contains(kvp.Key))
						matchingOptions.Add(kvp.Key, kvp.Value);
				}

				var popup = new SelectOptionPopupViewModel<string>(
					String.Format(Strings.LabelSelectNewViewFor, Root.CurrentBigBoxTheme),
					ep => SwitchPlatformsViewFinished(viewModel, themeSettings, ep),
					matchingOptions,
					themeSettings.PlatformsListView
				);

				ShowPopup(popup);
			}
		}

		/// <summary>
		/// A null id steps to the platforms view after the theme's current one, and the choice
		/// always goes to the theme-specific settings. The screen is reopened by the same flags as
		/// OnSwitchFiltersTheme, checked in a different order with the same outcome.
		/// </summary>
		void SwitchPlatformsViewFinished(FiltersViewModelBase viewModel, ThemeSettings currentTheme, string nextViewId)
		{
			HidePopup();

			if (nextViewId == null)
				nextViewId = currentTheme.GetNextPlatformsListView(currentTheme.PlatformsListView);

			var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
			settings.PlatformsListView = nextViewId;
			Root.DataManager.SaveThemeSpecificBigBoxSettings(Root.CurrentBigBoxTheme, settings);
			Root.DataManager.EmptyBigBoxThemeSpecificSettingsCache();

			if (viewModel.PlaylistsOnly)
				ShowPlaylists(true);
			else if (!viewModel.UsePlatformCategories)
				ShowPlatforms(true);
			else
				ShowPlatformCategories(true);
		}
	}
}
