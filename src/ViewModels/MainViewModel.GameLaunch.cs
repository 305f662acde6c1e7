/*
 * Launches games and additional applications in the Big Box view and runs the in-game pause
 * screen. PlayGame checks the premium state and the emulator setup, and may hand off to a
 * dependency check. It then records GameBeingPlayed, EmulatorBeingRun, ExeBeingRun, the DOSBox and
 * ScummVM flags and the exit script, and starts the launch through a menu action or a startup
 * window. GamePause later reads that same state to pick the pause screen scripts, so it depends on
 * PlayGame having run for the current game. ShowViewModel and SwapViewModel choose the theme for a
 * view before passing it to the navigation manager; the rest covers PDF manuals, saving recordings
 * and the trial upsell.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Meta.Vlc.Wpf;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Windows.Views;
using View = Caliburn.Micro.View;
using Unbroken.ValtaLor.Windows.Integrations;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public partial class MainViewModel : PropertyChangedBase, IBigBoxMainViewModel
    {
        /// <summary>
        /// Chooses the AutoHotkey scripts and process options for the pause screen, then opens or
        /// closes that screen on the dispatcher. Scripts come first from the emulator, then from
        /// the built-in DOSBox or ScummVM sets, and a game that overrides the defaults replaces
        /// them all.
        /// </summary>
        public void GamePause()
        {
            // The theme setting is a master switch: when it is off, neither the game nor the
            // emulator can turn the pause screen on.
            if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().UsePauseScreen)
            {
                return;
            }

            bool usePauseScreen = true;

            Unbroken.ValtaLor.Windows.Data.Game gameBeingPlayed = GameBeingPlayed;

            // A game override decides alone, even when the emulator has the pause screen turned
            // on; without an override, only an emulator that turns it off can disable it.
            if (gameBeingPlayed != null && gameBeingPlayed.OverrideDefaultPauseScreenSettings)
            {
                usePauseScreen = GameBeingPlayed.UsePauseScreen;
            }
            else if (EmulatorBeingRun != null && !EmulatorBeingRun.UsePauseScreen)
            {
                usePauseScreen = false;
            }

            if (!usePauseScreen)
            {
                return;
            }

            // The log line is written before the time check below, so a call that is then dropped
            // is still logged.
            Root.Logging.PublishInfo("Big Box Game Pause Called");

            // Calls less than a second apart are dropped, so one key press that arrives twice does
            // not open and then close the screen. For example, a second call 400 ms after the
            // first returns here, while one 1200 ms later goes through.
            if (DateTime.Now.Subtract(_LastGamePauseTime) < TimeSpan.FromMilliseconds(1000))
            {
                return;
            }

            // The time is only stored once a call gets past the check, so dropped calls do not
            // push the window forward.
            _LastGamePauseTime = DateTime.Now;

            // The exit script was set by PlayGame when the emulator was resolved; it is null when
            // the game runs without an emulator.
            string exitScriptContents = AutoHotkey.CurrentExitGameScript;
            string pauseScriptContents = null;
            string resumeScriptContents = null;
            string resetScriptContents = null;
            string saveScriptContents = null;
            string loadScriptContents = null;
            string swapDiscsScriptContents = null;
            // Without an emulator the process is suspended on pause unless a game override below
            // says otherwise.
            bool suspendProcess = true;

            if (EmulatorBeingRun != null)
            {
                // The placeholder becomes ExeBeingRun, the bare file name set in PlayGame, for
                // example "DOSBox.exe" when usingDosBox was set. A script that is null stays
                // null.
                pauseScriptContents = EmulatorBeingRun.PauseAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                resumeScriptContents = EmulatorBeingRun.ResumeAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                resetScriptContents = EmulatorBeingRun.ResetAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                saveScriptContents = EmulatorBeingRun.SaveStateAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                loadScriptContents = EmulatorBeingRun.LoadStateAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                swapDiscsScriptContents = EmulatorBeingRun.SwapDiscsAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);

                suspendProcess = EmulatorBeingRun.SuspendProcessOnPause;
            }

            // Without an emulator the screen is opened forcefully by default.
            bool forceScreenOpen =  EmulatorBeingRun?.ForcefulPauseScreenActivation ?? true;

            // PlayGame sets usingDosBox from UseDosBox and _UsingScummVm from UseScummVm. The
            // values forced here can still be replaced by the game override block that follows.
            if (!usingDosBox)
            {
                if (_UsingScummVm)
                {
                    // The ScummVM set of scripts replaces any emulator scripts, and the pause
                    // screen assets are unloaded for it, while DOSBox below reloads them.
                    Threading.Invoke(PauseScreenViewModel.UnloadAssets, System.Windows.Threading.DispatcherPriority.Input);
                    GetScummVmPauseScreenScripts(out pauseScriptContents, out resumeScriptContents, out resetScriptContents, out saveScriptContents, out loadScriptContents, out swapDiscsScriptContents);

                    // ScummVM always suspends the process and never forces the screen open, unless
                    // the game override changes these.
                    suspendProcess = true;
                    forceScreenOpen = false;
                }
            }
            else
            {
                Threading.Invoke(PauseScreenViewModel.ReloadAssets, System.Windows.Threading.DispatcherPriority.Input);
                // The DOSBox set of scripts replaces any emulator scripts, while the suspend and
                // force options stay as the emulator left them.
                GetDosBoxPauseScreenScripts(out pauseScriptContents, out resumeScriptContents, out resetScriptContents, out saveScriptContents, out loadScriptContents, out swapDiscsScriptContents);
            }

            // Some games define their own version even if the emulator also defines theirs
            if (gameBeingPlayed != null && gameBeingPlayed.OverrideDefaultPauseScreenSettings)
            {
                pauseScriptContents = gameBeingPlayed.PauseAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                resumeScriptContents = gameBeingPlayed.ResumeAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                resetScriptContents = gameBeingPlayed.ResetAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                saveScriptContents = gameBeingPlayed.SaveStateAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                loadScriptContents = gameBeingPlayed.LoadStateAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);
                swapDiscsScriptContents = gameBeingPlayed.SwapDiscsAutoHotkeyScript?.Replace("{{{StartupEXE}}}", ExeBeingRun);

                suspendProcess = gameBeingPlayed.SuspendProcessOnPause;

                forceScreenOpen = gameBeingPlayed.ForcefulPauseScreenActivation;
            }

            // The view work is marshalled to the dispatcher at Input priority. The active view's
            // media is paused, then the pause screen opens, or closes when it is already open.
            Threading.Invoke(() =>
            {
                // Assigning the property to itself runs its setter again with the current game on
                // the dispatcher thread.
                GameBeingPlayed = GameBeingPlayed;

                // The view's media is paused before the toggle, whichever way the toggle goes.
                PauseScreenVideo();

                TogglePauseScreen(gameBeingPlayed, pauseScriptContents, resumeScriptContents, resetScriptContents, saveScriptContents, loadScriptContents, swapDiscsScriptContents, exitScriptContents, suspendProcess, forceScreenOpen);
            }, System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Interface entry point: casts each argument to its concrete data type and launches
        /// without stop or refresh actions and with the dependency check on.
        /// </summary>
        public void PlayGame(IGame game, IAdditionalApplication app, IEmulator emulator, string overrideCommandLine)
        {
            this.PlayGame((Unbroken.ValtaLor.Windows.Data.Game)game, (Unbroken.ValtaLor.Windows.Data.AdditionalApplication)app, null, null, (Unbroken.ValtaLor.Windows.Data.Emulator)emulator, overrideCommandLine, false);
        }

        /// <summary>
        /// Launches a game, or one of its additional applications when app is set, optionally with
        /// a given emulator and command line. Each early return leaves the current game state
        /// untouched except where noted; the state set from GameBeingPlayed onward is what
        /// GamePause and CheckForRecordings read later.
        /// </summary>
        public void PlayGame(Unbroken.ValtaLor.Windows.Data.Game game, Unbroken.ValtaLor.Windows.Data.AdditionalApplication app, Action stopAction, Action refreshAction, Unbroken.ValtaLor.Windows.Data.Emulator emulator = null, string commandLine = null, bool skipDependencyCheck = false)
        {
            // Without premium the trial popup is shown and nothing is launched.
            if (!Root.StateManager.IsPremium)
            {
                Telemetry.TrialPopupShown("PlayGame", null);
                this.ShowTrialRestrictionPopup();
            }
            else if (!(app == null && string.IsNullOrWhiteSpace(game.ApplicationPath) && string.IsNullOrWhiteSpace(game.GogAppId) && !game.UseDosBox && !game.UseScummVm))
            {
                // An additional application needs either a path or a GOG id; otherwise the call
                // returns silently.
                if (app != null && string.IsNullOrWhiteSpace(app.ApplicationPath) && string.IsNullOrWhiteSpace(app.GogAppId))
                {
                    return;
                }

                if (app != null)
                {
                    Unbroken.ValtaLor.Windows.Data.AdditionalApplication additionalApplication = app;
                    bool? flag;
                    if (additionalApplication == null)
                    {
                        flag = null;
                    }
                    else
                    {
                        string emulatorId = additionalApplication.EmulatorId;

                        // An EmulatorId equal to the string form of Guid.Empty marks an emulator
                        // that was never chosen; a null id counts as configured.
                        flag = emulatorId != null ? new bool?(emulatorId.Equals(Guid.Empty.ToString())) : null;
                    }
                    bool valueOrDefault = flag.GetValueOrDefault();

                    if (valueOrDefault)
                    {
                        Root.ApplicationSpecific.ShowEmulatorNotConfiguredMessage(game, app);
                        return;
                    }

                    // When the dependency check fails, the launch is queued on the dispatcher
                    // through PlayGameWhenDependenciesMet and this call launches nothing.
                    if (!skipDependencyCheck && !EmulatorDependencies.HasAllRequiredDependencies(game, app, commandLine))
                    {
                        Threading.PriorityQueue(() => PlayGameWhenDependenciesMet(game, app, stopAction, refreshAction, emulator, commandLine));
                        return;
                    }
                }
                else
                {
                    Unbroken.ValtaLor.Windows.Data.Game game2 = game;

                    bool valueOrDefault;
                    if (game2 == null)
                    {
                        valueOrDefault = false;
                    }
                    else
                    {
                        string emulatorId = game2.EmulatorId;

                        bool? flag;
                        if (emulatorId == null)
                        {
                            flag = null;
                        }
                        else
                        {
                            // Same rule as for additional applications: only an id equal to
                            // Guid.Empty's string form shows the not-configured message.
                            flag = new bool?(emulatorId.Equals(Guid.Empty.ToString()));
                        }
                        valueOrDefault = flag.GetValueOrDefault();
                    }

                    if (valueOrDefault)
                    {
                        Root.ApplicationSpecific.ShowEmulatorNotConfiguredMessage(game, null);
                        return;
                    }

                    if (!skipDependencyCheck && !EmulatorDependencies.HasAllRequiredDependencies(game, null, commandLine))
                    {
                        // The game-only path queues PlayGameWhenGameDependenciesMet instead of the
                        // additional application variant.
                        Threading.PriorityQueue(() => PlayGameWhenGameDependenciesMet(game, app, stopAction, refreshAction, emulator, commandLine));
                        return;
                    }
                }

                GameBeingPlayed = game;
                // The previous exit script is cleared first, so a launch without an emulator does
                // not keep the script of the last game.
                AutoHotkey.CurrentExitGameScript = null;

                ObsStudio.PrepareBeforeGameLaunch();

                // The emulator is resolved in this order: the one passed in, the additional
                // application's emulator when it uses one, the game's emulator when no application
                // is given, and otherwise none. ExeBeingRun becomes the bare file name, for
                // example "retro.exe" for an emulator at "C:\Emu\retro.exe".
                if (emulator != null)
                {
                    EmulatorBeingRun = emulator;
                    AutoHotkey.CurrentExitGameScript = emulator.ExitAutoHotkeyScript?.Replace("{{{StartupEXE}}}", Path.GetFileName(emulator.ApplicationPath));
                    ExeBeingRun = Path.GetFileName(emulator.ApplicationPath);
                }
                else if (app != null && app.UseEmulator && !string.IsNullOrEmpty(app.EmulatorId) && Root.DataManager.Emulators.TryGetValue(app.EmulatorId, out Unbroken.ValtaLor.Windows.Data.Emulator emulator2))
                {
                    EmulatorBeingRun = emulator2;
                    AutoHotkey.CurrentExitGameScript = emulator2.ExitAutoHotkeyScript?.Replace("{{{StartupEXE}}}", Path.GetFileName(emulator2.ApplicationPath));
                    ExeBeingRun = Path.GetFileName(emulator2.ApplicationPath);
                }
                else if (app == null && !string.IsNullOrEmpty(game.EmulatorId) && Root.DataManager.Emulators.TryGetValue(game.EmulatorId, out emulator2))
                {
                    EmulatorBeingRun = emulator2;
                    AutoHotkey.CurrentExitGameScript = emulator2.ExitAutoHotkeyScript?.Replace("{{{StartupEXE}}}", Path.GetFileName(emulator2.ApplicationPath));
                    ExeBeingRun = Path.GetFileName(emulator2.ApplicationPath);
                }
                else
                {
                    EmulatorBeingRun = null;
                    // With no emulator the executable is the application's own file name, from the
                    // additional application when one is given.
                    ExeBeingRun = (app == null) ? Path.GetFileName(game.ApplicationPath) : Path.GetFileName(app.ApplicationPath);
                }

                // Both flags are reset on each launch so the pause screen never sees the previous
                // game's values.
                usingDosBox = false;
                _UsingScummVm = false;

                // With an explicit emulator both flags stay false; an additional application can
                // only choose DOSBox, and only the game itself can choose ScummVM.
                if (emulator != null || app != null)
                {
                    if (emulator == null)
                    {
                        usingDosBox = app.UseDosBox;
                    }
                }
                else
                {
                    usingDosBox = game.UseDosBox;
                    _UsingScummVm = game.UseScummVm;
                }

                if (usingDosBox)
                {
                    Threading.Invoke(new Action(DOSBoxLauncher.StartDosBoxAsync), System.Windows.Threading.DispatcherPriority.Input);
                    // The bare name replaces the one resolved above so the pause scripts target
                    // the DOSBox process.
                    ExeBeingRun = "DOSBox.exe";
                }

                if (_UsingScummVm)
                {
                    Threading.Invoke(new Action(ScummVmLauncher.StartScummVmAsync), System.Windows.Threading.DispatcherPriority.Input);
                    ExeBeingRun = "scummvm.exe";
                }

                // The additional application's game must still exist in the data manager; when it
                // is gone the user sees an error and the launch stops here.
                if (app != null && !Root.DataManager.Games.ContainsKey(app.GameId))
                {
                    this.ShowMessage(Unbroken.ValtaLor.Properties.Strings.ErrorGameCanNoLongerBeFound, null, true, 0.5f, 0.34f, null, null);
                    return;
                }

                // An explicit emulator with an empty path ends in the emulator-not-found message;
                // otherwise the launch continues.
                if (emulator == null || !string.IsNullOrEmpty(emulator.ApplicationPath))
                {
                    // When the theme allows it, an existing additional application file whose
                    // extension compares equal to ".PDF" opens in the built-in viewer instead of
                    // being launched.
                    if (app != null && Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().UseBuiltInPdfReaderForAdditionalAppPdfs && File.Exists(app.ApplicationPath) && FileHelper.GetFileExtensionSafe(app.ApplicationPath) == ".PDF")
                    {
                        this.ShowPdf(game, app);
                    }
                    else
                    {
                        // Music is paused and the caller's stop action runs before any plugin
                        // hears of the launch.
                        Music.Pause();
                        if (stopAction != null)
                        {
                            stopAction();
                        }
                        foreach (IGameLaunchingPlugin gameLaunchingPlugin in Root.GameLaunchingPlugins.Values)
                        {
                            try
                            {
                                // Each plugin failure is logged and ignored, so one faulty plugin
                                // cannot stop the launch or the plugins after it.
                                gameLaunchingPlugin.OnBeforeGameLaunching(game, app, EmulatorBeingRun);
                            }
                            catch (Exception ex)
                            {
                                Root.Logging.PublishIgnoredException(ex, null);
                            }
                        }

                        bool useStartupScreen = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().UseStartupScreen;
                        // The theme setting must be on first; then a game override decides, and
                        // without one an emulator can turn the startup screen off, while no
                        // emulator leaves it on.
                        if (useStartupScreen && game.OverrideDefaultStartupScreenSettings)
                        {
                            useStartupScreen = game.UseStartupScreen;
                        }
                        else if (useStartupScreen)
                        {
                            Unbroken.ValtaLor.Windows.Data.Emulator emulator3 = EmulatorBeingRun;

                            useStartupScreen = emulator3 == null || emulator3.UseStartupScreen;
                        }
                        if (app != null && !app.UseEmulator && !app.UseDosBox && !string.IsNullOrEmpty(app.ApplicationPath) && !app.ApplicationPath.Trim().StartsWith("steam://", StringComparison.OrdinalIgnoreCase) && !app.ApplicationPath.Trim().EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                        {
                            useStartupScreen = false;
                        }
                        // Without a startup screen the launch goes straight through the matching
                        // menu action: additional application, plain play, or launch with a given
                        // emulator.
                        if (!useStartupScreen)
                        {
                            if (app != null)
                            {
                                new AdditionalApplicationMenuAction(game, app).OnEnter();
                            }
                            else if (emulator == null)
                            {
                                new PlayMenuAction(game, stopAction, refreshAction).OnEnter();
                            }
                            else
                            {
                                new LaunchWithMenuAction(game, emulator, commandLine, stopAction, refreshAction).OnEnter();
                            }
                        }
                        else if (MainStartupView.Instance == null)
                        {
                            bool disableMinimizeAnim = false;
                            bool hideMouse = false;
                            bool hideShutdownScreen = false;
                            bool aggressiveWindowHiding = false;
                            // These defaults apply when no game override and no emulator supply
                            // values; the emulator branch below does not set the Steam flag, so it
                            // stays false there.
                            int startupLoadDelay = 5000;
                            this.SteamBeingRun = false;
                            if (game.OverrideDefaultStartupScreenSettings)
                            {
                                disableMinimizeAnim = game.HideAllNonExclusiveFullscreenWindows;
                                hideMouse = game.HideMouseCursorInGame;
                                hideShutdownScreen = game.DisableShutdownScreen;
                                aggressiveWindowHiding = game.AggressiveWindowHiding;
                                startupLoadDelay = game.StartupLoadDelay;
                                this.SteamBeingRun = (app == null && game.ApplicationPath != null && game.ApplicationPath.StartsWith("steam://", StringComparison.OrdinalIgnoreCase)) || (app != null && app.ApplicationPath != null && app.ApplicationPath.StartsWith("steam://", StringComparison.OrdinalIgnoreCase));
                            }
                            else if (EmulatorBeingRun == null)
                            {
                                // DOSBox and ScummVM launches without an emulator hide other
                                // windows and the mouse cursor by default.
                                if (((app == null && game.UseDosBox) || (app != null && app.UseDosBox)) || (app == null && game.UseScummVm))
                                {
                                    disableMinimizeAnim = true;
                                    hideMouse = true;
                                }
                                else if ((app == null && game.ApplicationPath != null && game.ApplicationPath.StartsWith("steam://", StringComparison.OrdinalIgnoreCase)) || (app != null && app.ApplicationPath != null && app.ApplicationPath.StartsWith("steam://", StringComparison.OrdinalIgnoreCase)))
                                {
                                    this.SteamBeingRun = true;
                                }
                            }
                            else
                            {
                                disableMinimizeAnim = EmulatorBeingRun.HideAllNonExclusiveFullscreenWindows;
                                hideMouse = EmulatorBeingRun.HideMouseCursorInGame;
                                hideShutdownScreen = EmulatorBeingRun.DisableShutdownScreen;
                                aggressiveWindowHiding = EmulatorBeingRun.AggressiveWindowHiding;
                                startupLoadDelay = EmulatorBeingRun.StartupLoadDelay;
                            }
                            Unbroken.ValtaLor.Windows.Data.BigBoxSettings themeBigBoxSettings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
                            // The startup screen hides the mouse only when the theme does not
                            // already disable the system cursor and asks for hiding on startup
                            // screens.
                            new WindowManager().ShowWindow(new MainStartupViewModel(new StartupViewModel(game, app, emulator, commandLine, themeBigBoxSettings.MinimumStartupScreenDisplayTime, aggressiveWindowHiding, startupLoadDelay, true), disableMinimizeAnim, startupLoadDelay, !themeBigBoxSettings.DisableSystemMouseCursor && themeBigBoxSettings.HideMouseCursorOnStartupScreens, hideMouse, themeBigBoxSettings.MinimumShutdownScreenDisplayTime, hideShutdownScreen, aggressiveWindowHiding, this.SteamBeingRun), null, null);
                            return;
                        }
                    }
                }
                else
                {
                    this.ShowMessage(Unbroken.ValtaLor.Properties.Strings.ErrorEmulatorPathFileNotFound, null, true, 0.5f, 0.34f, null, null);
                }
            }
        }

        /// <summary>
        /// Shows an additional application's PDF in the web view on top of the current non-popup
        /// view, then counts a launch for it in the background.
        /// </summary>
        private void ShowPdf(IGame game, IAdditionalApplication app)
        {
            // Show the PDF viewer.
            App.MainViewModel.ShowWeb("file:///" + FileHelper.GetFullPath(app.ApplicationPath, null), this.NonPopupActiveViewModel);
            App.MainViewModel.HidePopup();

            // The id is copied so that the background callback does not hold the application object.
            string id = app.Id;

            Root.DataManager.BackgroundReloadSave(() =>
            {
                Unbroken.ValtaLor.Windows.Data.AdditionalApplication _;

                // The launch is only counted if the additional application still exists when the
                // background save runs.
                if (Root.DataManager.AdditionalApplications.TryGetValue(id, out _))
                {
                    Root.BigBoxStatistics?.IncrementLaunchCount(id);
                }
            });
        }

        /// <summary>
        /// Offers to move new OBS Studio recordings after a game; it does nothing when no game is
        /// recorded as being played or when there are no new videos.
        /// </summary>
        public void CheckForRecordings()
        {
            if (this.GameBeingPlayed == null)
            {
                return;
            }

            // The list is materialised once, so the count in the prompt and the list passed to
            // SafelyMoveVideoFiles are the same snapshot.
            List<string> list = ObsStudio.GetNewVideos().ToList();

            if (list.Count <= 0)
            {
                return;
            }

            // The prompt shows the number of recordings and the game's title, and the files are
            // only moved if the user confirms.
            this.Confirm(string.Format(Unbroken.ValtaLor.Properties.Strings.MessageWouldYouLiketoSaveGameRecordings, list.Count, GameBeingPlayed.Title), Unbroken.ValtaLor.Properties.Strings.LabelSaveRecordingsQuestion, delegate
            {
                this.SafelyMoveVideoFiles(list);
            }, true, null);
        }

        /// <summary>
        /// Loads a view model into navigation after setting the theme it needs, then raises change
        /// notifications for the properties that depend on the active view.
        /// </summary>
        internal void ShowViewModel(ChildViewModelBase viewModel, bool resetTree, string telemetry = null)
        {
            // Showing the view model that is already active is a no-op, so the theme and marquee
            // are not touched.
            if (this.navigationManager.ActiveViewModel == viewModel)
            {
                return;
            }
            if (viewModel != null)
            {
                // The theme is chosen in this order: the global theme, then a platform's own theme
                // when the games view is filtered by platform, then "Default" when still empty,
                // and finally the override, which wins over all. For example, global "Neon" and
                // platform theme "Retro" give "Retro", unless an override "Clean" is set.
                string theme = Root.DataManager?.GetGlobalBigBoxSettings()?.Theme;

                GamesViewModelBase vm = viewModel as GamesViewModelBase;

                if (vm != null)
                {
                    Unbroken.ValtaLor.Windows.Data.Platform platform = vm.Platform;
                    
                    if (vm.FilterType == Plugins.Data.FilterType.Platform)
                    {
                        if (!string.IsNullOrEmpty(platform?.BigBoxTheme))
                        {
                            theme = platform.BigBoxTheme;
                        }
                    }
                }

                if (string.IsNullOrEmpty(theme))
                {
                    theme = "Default";
                }

                if (!string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride))
                {
                    theme = Root.BigBoxThemeOverride;
                }

                this.SetCurrentTheme(theme);

                Telemetry.ThemeChanged(theme);
            }
            // A null view model skips the theme step but is still passed to the navigation
            // manager, and the marquee is blanked either way.
            App.MarqueeViewModel?.ShowBlank();
            this.navigationManager.LoadViewModel(viewModel, resetTree, telemetry);
            // The notifications are raised after loading so bindings read the new active view and
            // title.
            base.NotifyOfPropertyChange<ChildViewModelBase>(() => ActiveViewModel);
            base.NotifyOfPropertyChange<System.Windows.UIElement>(() => ActiveView);
            base.NotifyOfPropertyChange<ChildViewModelBase>(() => NonPopupActiveViewModel);
            base.NotifyOfPropertyChange<string>(() => PreviousViewModelTitle);
        }

        /// <summary>
        /// This follows the same theme rules as ShowViewModel, but it swaps instead of loading and
        /// sends no telemetry.
        /// </summary>
        private void SwapViewModel(ChildViewModelBase viewModel, string telemetry)
        {
            // Swapping in the view model that is already active changes nothing.
            if (this.navigationManager.ActiveViewModel == viewModel)
            {
                return;
            }

            if (viewModel != null)
            {
                string theme = Root.DataManager?.GetGlobalBigBoxSettings()?.Theme;

                GamesViewModelBase vm = viewModel as GamesViewModelBase;

                if (vm != null)
                {
                    Unbroken.ValtaLor.Windows.Data.Platform platform = vm.Platform;

                    if (vm.FilterType == Plugins.Data.FilterType.Platform)
                    {
                        if (!string.IsNullOrEmpty(platform?.BigBoxTheme))
                        {
                            theme = platform.BigBoxTheme;
                        }
                    }
                }

                if (string.IsNullOrEmpty(theme))
                {
                    theme = "Default";
                }

                if (!string.IsNullOrWhiteSpace(Root.BigBoxThemeOverride))
                {
                    theme = Root.BigBoxThemeOverride;
                }

                this.SetCurrentTheme(theme);
            }

            // The marquee is blanked before the swap, matching ShowViewModel.
            App.MarqueeViewModel?.ShowBlank();
            this.navigationManager.SwapViewModel(viewModel, telemetry);

            base.NotifyOfPropertyChange<ChildViewModelBase>(() => ActiveViewModel);
            base.NotifyOfPropertyChange<System.Windows.UIElement>(() => ActiveView);
            base.NotifyOfPropertyChange<ChildViewModelBase>(() => NonPopupActiveViewModel);
            base.NotifyOfPropertyChange<string>(() => PreviousViewModelTitle);
        }

        /// <summary>
        /// Timer handler that tells the user the trial has ended; the message's action opens the
        /// upgrade offer with no source.
        /// </summary>
        private void M_WorkerService_Elapsed(object v, System.Timers.ElapsedEventArgs second)
        {
            this.ShowMessage(Unbroken.ValtaLor.Properties.Strings.MessageBigBoxTrialPeriodExpired, Unbroken.ValtaLor.Properties.Strings.LabelUpgradeToValtaLorPremium, true, 0.75f, 0.45f, null, delegate
            {
                this.ShowUpsell(null);
            });
        }

        /// <summary>
        /// The upgrade offer that premium-only features show; source goes to the trial popup
        /// telemetry.
        /// </summary>
        private void ShowUpsell(string source)
        {
            // The telemetry event is recorded before the popup is shown.
            Telemetry.TrialPopupShown(source, null);
            this.ShowTrialRestrictionPopup();
        }
    }
}
