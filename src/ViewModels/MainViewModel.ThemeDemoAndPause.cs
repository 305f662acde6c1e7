/*
 * Helpers for the Big Box main view model that run the themes demo, open and close the in-game
 * pause screen, skip music tracks, show update popups and start games once dependencies pass.
 * ThemeDemo runs as a loop on its own thread, picking a random theme, view and platform, then
 * applying them through App, Root and the attract mode. It keeps running until the shared
 * _ThemeDemoId field no longer equals the id it was started with. The pause-screen script helpers
 * fetch emulator hotkey scripts with the running executable filled in, and TogglePauseScreen
 * passes such scripts to a new MainPauseViewModel. The remaining members are thin wrappers over
 * settings, Music, ShowPopup and PlayGame.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.BigBox.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Views;
using Unbroken;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
	public partial class MainViewModel : PropertyChangedBase, IBigBoxMainViewModel
	{
		/// <summary>
		/// Ignores nothing: all three arguments go straight to SwitchPlatformsViewFinished, so this
		/// is only a differently shaped entry point for it.
		/// </summary>
		private void ApplyFilterValue(FiltersViewModelBase filtersViewModel, ThemeSettings themeSettings, string value)
		{
			SwitchPlatformsViewFinished(filtersViewModel, themeSettings, value);
		}

		/// <summary>
		/// The float value is not used; any change simply triggers a refresh of the games view
		/// model.
		/// </summary>
		private void RefreshGameOnValueChanged(GamesViewModelBase gamesViewModel, float value)
		{
			gamesViewModel.RefreshGame();
		}

		/// <summary>
		/// Runs until another start or stop changes _ThemeDemoId, which it checks after every wait
		/// and then leaves the loop. Any exception ends the demo and is logged by the catch at the
		/// end.
		/// </summary>
		private void ThemeDemo(Guid demoId)
		{
			try
			{
				// As a background thread it does not keep the process alive when the application
				// exits.
				Thread.CurrentThread.IsBackground = true;

				// Excluded themes are removed by key; if that leaves nothing, "Default" is put
				// back so the random pick below always has a theme.
				Dictionary<string, string> dictionary = OptionsPages.Themes;
				if (Root.DataManager.GetGlobalBigBoxSettings().ThemesDemoExcludeDefaultTheme)
				{
					dictionary.Remove("Default");
				}
				if (Root.DataManager.GetGlobalBigBoxSettings().ThemesDemoExcludeCriticalZoneTheme)
				{
					dictionary.Remove("CriticalZoneV2 - Default");
				}
				if (dictionary.Count == 0)
				{
					dictionary.Add("Default", "Default");
				}
				while (true)
				{
					BigBoxSettings globalBigBoxSettings = Root.DataManager.GetGlobalBigBoxSettings();
					// A coin flip per round: 0 shows a games view, 1 shows a platforms view, so
					// each is chosen about half the time.
					if (Root.Random.Next(2) != 1)
					{
						// Keys of the games view dictionary, minus every view the global settings
						// exclude from the demo.
						List<string> list = BigBoxGamesListViews.GetDictionary().Keys.ToList<string>();
						if (globalBigBoxSettings.ThemesDemoExcludeTextListWithDetailsGamesView)
						{
							list.Remove("TextListWithDetails");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeFullscreenCoverflowGamesView)
						{
							list.Remove("CoverFlow");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeCoverflowWithDetailsGamesView)
						{
							list.Remove("CoverFlowWithDetails");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeVerticalWheel1GamesView)
						{
							list.Remove("Vertical Clear Logo Wheel");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeVerticalWheel2GamesView)
						{
							list.Remove("VerticalWheel2");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeVerticalWheel3GamesView)
						{
							list.Remove("VerticalWheel3");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeVerticalWheel4GamesView)
						{
							list.Remove("VerticalWheel4");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeHorizontalWheel1GamesView)
						{
							list.Remove("HorizontalWheel1");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeHorizontalWheel2GamesView)
						{
							list.Remove("HorizontalWheel2");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeHorizontalWheel3GamesView)
						{
							list.Remove("HorizontalWheel3");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeWallGamesView)
						{
							list.Remove("WallView");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeWall2GamesView)
						{
							list.Remove("WallView2");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeWall3GamesView)
						{
							list.Remove("WallView3");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeWall4GamesView)
						{
							list.Remove("WallView4");
						}
						if (globalBigBoxSettings.ThemesDemoExcludeHorizontalBoxesWithDetailsGamesView)
						{
							list.Remove("HorizontalBoxesWithDetails");
						}
						// Falling back to TextListWithDetails guarantees a pick, and no theme flag
						// disables that view in the check below.
						if (list.Count == 0)
						{
							list.Add("TextListWithDetails");
						}
						string theme = null;
						string gamesView = null;
						// Draws a theme and a view together and retries until the theme does not
						// disable that view. For example, a theme with DisableWallGamesView set
						// that draws "WallView" is rejected and both are drawn again.
						while (gamesView == null)
						{
							theme = dictionary.Keys.ToArray<string>()[Root.Random.Next(dictionary.Keys.Count)];
							gamesView = list[Root.Random.Next(list.Count)];
							ThemeSettings themeSettings = Root.DataManager.GetThemeSettings(theme);
							if ((themeSettings.DisableBoxesGamesView && gamesView == "HorizontalBoxesWithDetails") || (themeSettings.DisableCoverFlowGamesView && gamesView == "CoverFlow") || (themeSettings.DisableCoverFlowWithDetailsGamesView && gamesView == "CoverFlowWithDetails") || (themeSettings.DisableHorizontalWheel1GamesView && gamesView == "HorizontalWheel1") || (themeSettings.DisableHorizontalWheel2GamesView && gamesView == "HorizontalWheel2") || (themeSettings.DisableHorizontalWheel3GamesView && gamesView == "HorizontalWheel3") || (themeSettings.DisableWallGamesView && gamesView == "WallView") || (themeSettings.DisableWall2GamesView && gamesView == "WallView2") || (themeSettings.DisableWall3GamesView && gamesView == "WallView3") || (themeSettings.DisableWall4GamesView && gamesView == "WallView4") || (themeSettings.DisableWheelGamesView && gamesView == "Vertical Clear Logo Wheel") || (themeSettings.DisableWheel2GamesView && gamesView == "VerticalWheel2") || (themeSettings.DisableWheel3GamesView && gamesView == "VerticalWheel3") || (themeSettings.DisableWheel4GamesView && gamesView == "VerticalWheel4"))
							{
								gamesView = null;
							}
						}
						// Only platforms and included playlists with games visible under the
						// chosen theme's own filters are candidates, so the demo does not land on
						// an empty list.
						BigBoxSettings themeSpecificBigBoxSettings = Root.DataManager.GetThemeSpecificBigBoxSettings(theme);
						List<Platform> list2 = Root.DataManager.Platforms.Values.Cast<Platform>()
							.Where(p => p.HasGames(themeSpecificBigBoxSettings.ShowHiddenGames,
								themeSpecificBigBoxSettings.ShowBrokenGames, themeSpecificBigBoxSettings.HideGamesMissingVideos,
								themeSpecificBigBoxSettings.HideGamesMissingBoxFrontImage,
								themeSpecificBigBoxSettings.HideGamesMissingScreenshotImage,
								themeSpecificBigBoxSettings.HideGamesMissingClearLogoImage,
								themeSpecificBigBoxSettings.HideGamesMissingBackgroundImage))
							.ToList<Platform>();

							list2.AddRange(Root.DataManager.Playlists.Values.Where(p => p.IncludeWithPlatforms && p.HasGames(themeSpecificBigBoxSettings.ShowHiddenGames,
									themeSpecificBigBoxSettings.ShowBrokenGames, themeSpecificBigBoxSettings.HideGamesMissingVideos,
									themeSpecificBigBoxSettings.HideGamesMissingBoxFrontImage,
									themeSpecificBigBoxSettings.HideGamesMissingScreenshotImage,
									themeSpecificBigBoxSettings.HideGamesMissingClearLogoImage,
									themeSpecificBigBoxSettings.HideGamesMissingBackgroundImage)));

						// Random.Next(0) returns 0, so an empty candidate list makes this index
						// throw, which the outer catch logs.
						Platform platform = list2[Root.Random.Next(list2.Count)];
						bool flag = false;
						// Waits in one-second steps while the attract mode is spinning, then one
						// more second once it has stopped, before switching anything.
						while (App.AttractMode.Spinning)
						{
							flag = true;
							Thread.Sleep(1000);
						}
						if (flag)
						{
							Thread.Sleep(1000);
						}
						// A new demo or a stop may have changed the id during the wait, in which
						// case nothing is applied.
						if (_ThemeDemoId != demoId)
						{
							break;
						}
						// Attract mode and videos are stopped before the overrides are set, so the
						// new theme and view load from a quiet state.
						App.AttractMode.Stop();
						PauseFiltersVideo();
						PauseScreenVideoOnUiThread();
						Root.BigBoxThemeOverride = theme;
						ThemeSettings.GamesListViewOverride = gamesView;
						App.AttractMode.AllowSwitchViews = false;
						// Theme plugins are loaded through Threading.Invoke, while the XAML copy
						// and ShowGames run on this thread afterwards.
						Threading.Invoke(delegate
						{
							App.LoadThemePlugins(theme);
						});

						App.CopyThemeXaml(theme);
						ShowGames(platform);
						Thread.Sleep(1500);

						if (_ThemeDemoId != demoId)
						{
							break;
						}
						if (Root.DataManager.Settings.DebugLog)
						{
							// Two full collections around the finalizer wait are done before
							// PrivateMemorySize64 is read, and Refresh makes the process object
							// report current values.
							GC.Collect();
							GC.WaitForPendingFinalizers();
							GC.Collect();
							using (Process currentProcess = Process.GetCurrentProcess())
							{
								currentProcess.Refresh();
								Root.Logging.PublishInfo($"Big Box Themes Demo: Memory Usage - {currentProcess.PrivateMemorySize64:n0}");
								// The log uses the dictionary value for the view, not its key.
								Root.Logging.PublishInfo($"Big Box Themes Demo: {theme} theme's {BigBoxGamesListViews.GetDictionary()[gamesView]} for platform {platform.Name}...");
							}
						}
						if (globalBigBoxSettings.ThemesDemoShowDetailsNotification)
						{
							ThemeDemoNotificationViewModel = new ThemeDemoNotificationViewModel(string.Format(CultureInfo.CurrentCulture, Strings.LabelThemeWithValue, theme), string.Format(CultureInfo.CurrentCulture, Strings.LabelViewWithValue, BigBoxGamesListViews.GetDictionary()[gamesView]), string.Format(CultureInfo.CurrentCulture, Strings.LabelPlatformWithValue, platform.Name));
						}
						Thread.Sleep(1500);
						if (_ThemeDemoId != demoId)
						{
							break;
						}
						// Restarts the attract mode and fires its timer once by hand so it begins
						// at once instead of after a full interval.
						App.AttractMode.Initialize();
						App.AttractMode.TimerElapsed(this, null);
						Thread.Sleep(7000);
						if (_ThemeDemoId != demoId)
						{
							break;
						}
						if (globalBigBoxSettings.ThemesDemoFadeDetailsNotification)
						{
							ThemeDemoNotificationViewModel = null;
						}
						// The 7000 ms already waited is subtracted, so the time from starting
						// attract mode to the next round equals the setting. For example, 30
						// seconds gives 30000 - 7000 = 23000 ms here; 7 gives 0, and a smaller
						// setting makes a negative wait that Thread.Sleep rejects with an
						// exception.
						Thread.Sleep((globalBigBoxSettings.ThemesDemoSecondsBetweenThemeViewSwitching * 1000) - 7000);
						if (_ThemeDemoId != demoId)
						{
							break;
						}
					}
					else
					{
						// Same steps as the games branch, but for the platforms view: exclusions,
						// fallback, draw, apply and timing.
						List<string> list3 = BigBoxPlatformsListViews.GetDictionary().Keys.ToList<string>();
						if (globalBigBoxSettings.ThemesDemoExcludeTextListWithDetailsPlatformsView)
						{
							list3.Remove("TextListWithDetails");
						}
						if (globalBigBoxSettings.ThemesDemoExcludePlatformWheel1)
						{
							list3.Remove("PlatformWheel1");
						}
						if (globalBigBoxSettings.ThemesDemoExcludePlatformWheel2)
						{
							list3.Remove("PlatformWheel2");
						}
						if (globalBigBoxSettings.ThemesDemoExcludePlatformWheel3)
						{
							list3.Remove("PlatformWheel3");
						}
						if (globalBigBoxSettings.ThemesDemoExcludePlatformWheel4)
						{
							list3.Remove("PlatformWheel4");
						}
						if (list3.Count == 0)
						{
							list3.Add("TextListWithDetails");
						}
						string theme = null;
						string platformsListView = null;
						// Only the four platform wheels can be disabled by a theme;
						// TextListWithDetails is always accepted.
						while (platformsListView == null)
						{
							theme = dictionary.Keys.ToArray<string>()[Root.Random.Next(dictionary.Keys.Count)];
							platformsListView = list3[Root.Random.Next(list3.Count)];
							ThemeSettings themeSettings = Root.DataManager.GetThemeSettings(theme);
							if ((themeSettings.DisablePlatformWheel1FiltersView && platformsListView == "PlatformWheel1") || (themeSettings.DisablePlatformWheel2FiltersView && platformsListView == "PlatformWheel2") || (themeSettings.DisablePlatformWheel3FiltersView && platformsListView == "PlatformWheel3") || (themeSettings.DisablePlatformWheel4FiltersView && platformsListView == "PlatformWheel4"))
							{
								platformsListView = null;
							}
						}
						bool flag = false;
						while (App.AttractMode.Spinning)
						{
							flag = true;
							Thread.Sleep(1000);
						}
						if (flag)
						{
							Thread.Sleep(1000);
						}
						if (_ThemeDemoId != demoId)
						{
							break;
						}
						App.AttractMode.Stop();
						PauseFiltersVideo();
						PauseScreenVideoOnUiThread();
						Root.BigBoxThemeOverride = theme;
						// Sets the platforms view override instead of the games view override and
						// shows platforms without choosing one.
						ThemeSettings.PlatformsListViewOverride = platformsListView;
						App.AttractMode.AllowSwitchViews = false;
						Threading.Invoke(delegate
						{
							App.LoadThemePlugins(theme);
						});

						App.CopyThemeXaml(theme);
						ShowPlatforms();
						Thread.Sleep(1500);
						if (_ThemeDemoId != demoId)
						{
							break;
						}
						if (Root.DataManager.Settings.DebugLog)
						{
							GC.Collect();
							GC.WaitForPendingFinalizers();
							GC.Collect();
							using (Process currentProcess2 = Process.GetCurrentProcess())
							{
								currentProcess2.Refresh();
								Root.Logging.PublishInfo($"Big Box Themes Demo: Memory Usage - {currentProcess2.PrivateMemorySize64:n0}");
								Root.Logging.PublishInfo($"Big Box Themes Demo: {theme} theme's {BigBoxPlatformsListViews.GetDictionary()[platformsListView]}...");
							}
						}
						if (globalBigBoxSettings.ThemesDemoShowDetailsNotification)
						{
							// The third notification line is a fixed label, as no single platform
							// is shown here.
							ThemeDemoNotificationViewModel = new ThemeDemoNotificationViewModel(string.Format(CultureInfo.CurrentCulture, Strings.LabelThemeWithValue, theme), string.Format(CultureInfo.CurrentCulture, Strings.LabelViewWithValue, BigBoxPlatformsListViews.GetDictionary()[platformsListView]), Strings.LabelPlatformsListView);
						}
						Thread.Sleep(1500);
						if (_ThemeDemoId != demoId)
						{
							break;
						}
						App.AttractMode.Initialize();
						App.AttractMode.TimerElapsed(this, null);
						Thread.Sleep(7000);
						if (_ThemeDemoId != demoId)
						{
							break;
						}
						if (globalBigBoxSettings.ThemesDemoFadeDetailsNotification)
						{
							ThemeDemoNotificationViewModel = null;
						}
						// Same timing rule as the games branch: a setting under 7 seconds gives a
						// negative wait and ends the demo through the catch.
						Thread.Sleep((globalBigBoxSettings.ThemesDemoSecondsBetweenThemeViewSwitching * 1000) - 7000);
						if (_ThemeDemoId != demoId)
						{
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are published as a displayed exception labelled for the demo, and the
				// thread then returns.
				Root.Logging.PublishDisplayedException(ex, "Big Box Themes Demo");
			}
		}

		/// <summary>
		/// Changes only the in-memory global settings object; nothing here saves it.
		/// </summary>
		private void SetGamepadId(string gamepadId)
		{
			Root.DataManager.GetGlobalBigBoxSettings().GamepadId = gamepadId;
		}

		/// <summary>
		/// Join blocks until the thread exits. The caller's field is cleared through ref.
		/// PollControllers runs even when no thread was alive.
		/// </summary>
		private void WaitForThreadThenPoll(ref Thread thread, Guid id)
		{
			if (thread != null && thread.IsAlive)
			{
				thread.Join();
				thread = null;
			}
			PollControllers(id);
		}

		/// <summary>
		/// Volume is VolumeMusic when music was played by hand, else VolumeBackgroundMusic, times
		/// the master volume, truncated. For example, a product of 37.9 is passed as 37.
		/// </summary>
		private void NextMusicTrack(BigBoxSettings settings)
		{
			Music.NextTrack((int)((Music.IsManuallyPlaying ? settings.VolumeMusic : settings.VolumeBackgroundMusic) * settings.GetMasterVolume(false)));
		}

		private void PreviousMusicTrack(BigBoxSettings settings)
		{
			// Same volume choice as NextMusicTrack with the condition written the other way round.
			Music.PreviousTrack((int)((!Music.IsManuallyPlaying ? settings.VolumeBackgroundMusic : settings.VolumeMusic) * settings.GetMasterVolume(false)));
		}

		/// <summary>
		/// The six update popups below differ only in message string; the downloaded variants pass
		/// no version.
		/// </summary>
		private void ShowBetaUpdateExpiredPopup(string buttonText, string version)
		{
			ShowPopup(new UpdatePopupViewModel(Strings.MessageNewBetaUpdateExpired, buttonText, version));
		}

		private void ShowBetaUpdatePopup(string buttonText, string version)
		{
			ShowPopup(new UpdatePopupViewModel(Strings.MessageNewBetaUpdate, buttonText, version));
		}

		private void ShowBetaUpdateDownloadedPopup(string buttonText)
		{
			ShowPopup(new UpdatePopupViewModel(Strings.MessageNewBetaUpdateDownloaded, buttonText));
		}

		private void ShowOfficialUpdateExpiredPopup(string buttonText, string version)
		{
			ShowPopup(new UpdatePopupViewModel(Strings.MessageNewOfficialUpdateExpired, buttonText, version));
		}

		private void ShowOfficialUpdatePopup(string buttonText, string version)
		{
			ShowPopup(new UpdatePopupViewModel(Strings.MessageNewOfficialUpdate, buttonText, version));
		}

		private void ShowOfficialUpdateDownloadedPopup(string buttonText)
		{
			ShowPopup(new UpdatePopupViewModel(Strings.MessageNewOfficialUpdateDownloaded, buttonText));
		}

		/// <summary>
		/// Each script is looked up for the "DOSBox" emulator, and its {{{StartupEXE}}} placeholder
		/// is replaced with ExeBeingRun. A script that is not found stays null.
		/// </summary>
		private void GetDosBoxPauseScreenScripts(out string pauseHotkeyScript, out string resumeHotkeyScript, out string resetHotkeyScript, out string saveStateHotkeyScript, out string restoreStateHotkeyScript, out string swapDiscsHotkeyScript)
		{
			string text = LocalDbEmulator.GetPauseAutoHotkeyScript("DOSBox");
			pauseHotkeyScript = (text != null) ? text.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text2 = LocalDbEmulator.GetResumeAutoHotkeyScript("DOSBox");
			resumeHotkeyScript = (text2 != null) ? text2.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text3 = LocalDbEmulator.GetResetAutoHotkeyScript("DOSBox");
			resetHotkeyScript = (text3 != null) ? text3.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text4 = LocalDbEmulator.GetSaveStateAutoHotkeyScript("DOSBox");
			saveStateHotkeyScript = (text4 != null) ? text4.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text5 = LocalDbEmulator.GetLoadStateAutoHotkeyScript("DOSBox");
			restoreStateHotkeyScript = (text5 != null) ? text5.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text6 = LocalDbEmulator.GetSwapDiscsAutoHotkeyScript("DOSBox");
			swapDiscsHotkeyScript = (text6 != null) ? text6.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
		}

		/// <summary>
		/// Same as the DOSBox helper, but the scripts are looked up under "ScummVM".
		/// </summary>
		private void GetScummVmPauseScreenScripts(out string pauseHotkeyScript, out string resumeHotkeyScript, out string resetHotkeyScript, out string saveStateHotkeyScript, out string restoreStateHotkeyScript, out string swapDiscsHotkeyScript)
		{
			string text = LocalDbEmulator.GetPauseAutoHotkeyScript("ScummVM");
			pauseHotkeyScript = (text != null) ? text.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text2 = LocalDbEmulator.GetResumeAutoHotkeyScript("ScummVM");
			resumeHotkeyScript = (text2 != null) ? text2.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text3 = LocalDbEmulator.GetResetAutoHotkeyScript("ScummVM");
			resetHotkeyScript = (text3 != null) ? text3.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text4 = LocalDbEmulator.GetSaveStateAutoHotkeyScript("ScummVM");
			saveStateHotkeyScript = (text4 != null) ? text4.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text5 = LocalDbEmulator.GetLoadStateAutoHotkeyScript("ScummVM");
			restoreStateHotkeyScript = (text5 != null) ? text5.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
			string text6 = LocalDbEmulator.GetSwapDiscsAutoHotkeyScript("ScummVM");
			swapDiscsHotkeyScript = (text6 != null) ? text6.Replace("{{{StartupEXE}}}", ExeBeingRun) : null;
		}

		/// <summary>
		/// Works as a toggle: an open pause view is closed, otherwise one is opened only if a game
		/// is running.
		/// </summary>
		private void TogglePauseScreen(Game game, string pauseHotkeyScript, string resumeHotkeyScript, string resetHotkeyScript, string saveStateHotkeyScript, string restoreStateHotkeyScript, string swapDiscsHotkeyScript, string exitHotkeyScript, bool suspendProcess, bool forceActivation)
		{
			MainPauseView instance = MainPauseView.Instance;
			Process launchingProcess = GameBase.LaunchingProcess;
			// Closing resumes play-time tracking before the view is disposed, so paused time is
			// not counted.
			if (instance != null)
			{
				GameTimeTracker.Resume();
				instance.CloseAndDispose();
				return;
			}
			// With no launched process, a closed one or a null game, the call does nothing.
			if (launchingProcess != null && !launchingProcess.HasClosed() && game != null)
			{
				GameTimeTracker.Pause();
				if (Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().PauseScreenMuting)
				{
					AudioManager.MuteIfNeeded();
				}
				// The pause view model is built from GameBeingPlayed; the game argument only gates
				// whether the screen opens. All scripts and both flags pass through unchanged.
				new WindowManager().ShowWindow(new MainPauseViewModel(new PauseViewModel(GameBeingPlayed), pauseHotkeyScript, resumeHotkeyScript, resetHotkeyScript, saveStateHotkeyScript, restoreStateHotkeyScript, swapDiscsHotkeyScript, exitHotkeyScript, suspendProcess, forceActivation), null, null);
			}
		}

		/// <summary>
		/// The dependency check gets the additional application here, while the variant below
		/// passes null so that only the game's dependencies are checked.
		/// </summary>
		private void PlayGameWhenDependenciesMet(Game game, AdditionalApplication additionalApplication, Action stopAction, Action refreshAction, Emulator emulator, string commandLine)
		{
			if (!Root.ApplicationSpecific.ShouldStopForMissingDependencies(game, additionalApplication, commandLine))
			{
				// PlayGame runs through Threading.Invoke, with true as its last argument in both
				// variants.
				Threading.Invoke(delegate
				{
					PlayGame(game, additionalApplication, stopAction, refreshAction, emulator, commandLine, true);
				});
			}
		}

		private void PlayGameWhenGameDependenciesMet(Game game, AdditionalApplication additionalApplication, Action stopAction, Action refreshAction, Emulator emulator, string commandLine)
		{
			if (!Root.ApplicationSpecific.ShouldStopForMissingDependencies(game, null, commandLine))
			{
				Threading.Invoke(delegate
				{
					PlayGame(game, additionalApplication, stopAction, refreshAction, emulator, commandLine, true);
				});
			}
		}

		/// <summary>
		/// Unknown ids are ignored, and nothing changes when the game has no additional application
		/// with this id.
		/// </summary>
		private void GamePlayingFinished(string gameId)
		{
			if (Root.DataManager.Games.ContainsKey(gameId))
			{
				// Matches an additional application whose Id equals the game id that was passed
				// in.
				AdditionalApplicationBase additionalApplicationBase = Root.DataManager.Games[gameId].AdditionalApplications.FirstOrDefault((AdditionalApplicationBase a) => a.Id == gameId);
				if (additionalApplicationBase != null)
				{
					// Stamps the local time as last played and adds one to the play count.
					additionalApplicationBase.LastPlayed = new DateTime?(DateTime.Now);
					additionalApplicationBase.PlayCount++;
				}
			}
		}
	}
}
