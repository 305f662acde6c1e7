/*
 * Launches the selected game from the startup screen by picking one of three launch paths and
 * running it on the background queue. Each path calls a launch method that returns an error
 * message. A non-empty message closes the startup view and shows that message, and music resumes
 * when the message is closed. On success it raises the launch event and notifies every
 * game-launching plugin, logging and swallowing any plugin exception. It then queues a background
 * reload-and-save that bumps play counts and last-played times and starts time tracking, using
 * values captured before the save and looking the game up again by id.
 */
using System;
using System.Linq;
using System.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Windows.Views;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public class StartupViewModel : StartupViewModelBase
    {
        public StartupViewModel(Game game, AdditionalApplication app, Emulator emulator, string? commandLine, int minimumStartupScreenDisplayTime, bool aggressiveWindowHiding, int loadDelay, bool skipDependencyCheck)
            : base(game, app, emulator, commandLine, minimumStartupScreenDisplayTime, aggressiveWindowHiding, loadDelay, skipDependencyCheck)
        {
        }

        #region Overrides

        protected override void StartGame()
        {
            // An emulator takes precedence over an additional application, so the plain game path
            // runs only when both are null.
            if (emulator != null)
                Threading.Queue(PlayWithEmulator);
            else if (app != null)
                Threading.Queue(PlayAdditionalApplication);
            else
                Threading.Queue(PlayGame);
        }

        void PlayWithEmulator()
        {
            lastProgressReportedTime = DateTime.Now;
            // The view is read once, and the abort callback treats a missing view as aborted, so
            // launching stops if no startup view exists.
            var activity = MainStartupView.Instance;
            // The deadline is timeDisplayed plus the minimum display time; for example, 3000 ms
            // means the launch waits until three seconds after the screen appeared. The load delay
            // is passed only when aggressive window hiding is on, otherwise 0.
            var msg = SelectedGame.PlayEmulator(Root.DataManager, UpdateProgress, FileHelper.GetFullPath(SelectedGame.ApplicationPath), emulator.Id, null, commandLine, timeDisplayed.AddMilliseconds(minimumStartupScreenDisplayTime), () => activity?.IsAborted ?? true, aggressiveWindowHiding ? loadDelay : 0, null, skipDependencyCheck);

            // A null or empty message means the launch succeeded.
            if (!String.IsNullOrEmpty(msg))
            {
                activity?.CloseAndDispose();
                // The message box covers half the screen width and 34% of its height.
                App.MainViewModel.ShowMessage(msg, percentageWidth: 0.5f, percentageHeight: 0.34f, closeAction: Music.Resume);
            }
            else
            {
                OnProcessLaunched?.Invoke();

                foreach (var plugin in Root.GameLaunchingPlugins.Values)
                {
                    // Each plugin call has its own try, so one failing plugin does not keep the
                    // rest from being notified.
                    try
                    {
                        plugin.OnAfterGameLaunched(SelectedGame, app, emulator);
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                    }
                }

                var appId = SelectedGame.Id;
                // The count is computed now rather than inside the save, so a PlayCount of 4 is
                // written as 5 whatever the reloaded data holds.
                var playCount = SelectedGame.PlayCount + 1;
                Root.DataManager.BackgroundReloadSave(() =>
                {
                    // If the game disappeared during the reload, nothing is saved and time
                    // tracking is not started.
                    if (!Root.DataManager.Games.TryGetValue(appId, out var g))
                        return;

                    g.LastPlayedDate = DateTime.Now;
                    g.PlayCount = playCount;
                    GameTimeTracker.Start(g);
                });
            }
        }

        void PlayAdditionalApplication()
        {
            lastProgressReportedTime = DateTime.Now;
            var activity = MainStartupView.Instance;
            // Unset settings fall back to not showing commands, exiting DOSBox, and not pausing
            // before commands or exit.
            var msg = app.Launch(Root.DataManager.Settings.ShowCommands ?? false, Root.DataManager.Settings.ExitDosBox ?? true, Root.DataManager.Settings.PauseBeforeCommands ?? false, Root.DataManager.Settings.PauseBeforeExit ?? false, SelectedGame, false, UpdateProgress, timeDisplayed.AddMilliseconds(minimumStartupScreenDisplayTime), () => activity?.IsAborted ?? true, aggressiveWindowHiding ? loadDelay : 0, skipDependencyCheck);

            if (!String.IsNullOrEmpty(msg))
            {

                activity?.CloseAndDispose();
                App.MainViewModel.ShowMessage(msg, percentageWidth: 0.5f, percentageHeight: 0.34f, closeAction: Music.Resume);
            }
            else
            {
                OnProcessLaunched?.Invoke();

                foreach (var plugin in Root.GameLaunchingPlugins.Values)
                {
                    try
                    {
                        // The emulator passed here is the one the main view model reports as
                        // running, not the emulator field, which is null on this path.
                        plugin.OnAfterGameLaunched(SelectedGame, app, App.MainViewModel.EmulatorBeingRun);
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                    }
                }

                // Stats are recorded only when the application's parent game exists in the loaded
                // data.
                if (Root.DataManager.Games.ContainsKey(app.GameId))
                {
                    var appId = app.Id;
                    var gameId = app.GameId;
                    var playCount = Root.DataManager.Games[app.GameId].PlayCount + 1;
                    var appPlayCount = app.PlayCount + 1;
                    Root.DataManager.BackgroundReloadSave(() =>
                    {
                        // Manual applications get no stats and no time tracking. The game is also
                        // checked again because the reload can remove it.
                        if (!Root.DataManager.Games.ContainsKey(gameId) || this.app.IsManual())
                            return;

                        var g = Root.DataManager.Games[gameId];
                        g.LastPlayedDate = DateTime.Now;
                        g.PlayCount = playCount;
                        var a = g.AdditionalApplications.FirstOrDefault(a => a.Id == appId);
                        // If the application is no longer listed under the game, only the game's
                        // stats are updated and tracking starts for the game alone.
                        if (a == null)
                        {
                            GameTimeTracker.Start(g);
                            return;
                        }
                        
                        a.LastPlayed = DateTime.Now;
                        a.PlayCount = appPlayCount;
                        GameTimeTracker.Start(g, a);
                    });
                }
            }
        }

        void PlayGame()
        {
            lastProgressReportedTime = DateTime.Now;
            var activity = MainStartupView.Instance;
            var msg = SelectedGame.Play(Root.DataManager.Settings.ShowCommands ?? false, Root.DataManager.Settings.ExitDosBox ?? true, Root.DataManager.Settings.PauseBeforeCommands ?? false, Root.DataManager.Settings.PauseBeforeExit ?? false, Root.DataManager, UpdateProgress, timeDisplayed.AddMilliseconds(minimumStartupScreenDisplayTime), () => activity?.IsAborted ?? true, aggressiveWindowHiding ? loadDelay : 0, skipDependencyCheck);

            if (String.IsNullOrEmpty(msg))
            {
                OnProcessLaunched?.Invoke();

                foreach (var plugin in Root.GameLaunchingPlugins.Values)
                {
                    try
                    {
                        plugin.OnAfterGameLaunched(SelectedGame, app, App.MainViewModel.EmulatorBeingRun);
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                    }
                }

                var gameId = SelectedGame.Id;
                var playCount = SelectedGame.PlayCount + 1;
                // Finds an additional application whose full path equals the game's own path; with
                // none, appPlayCount starts at 1.
                var lastApp = SelectedGame.AdditionalApplications.FirstOrDefault(last => FileHelper.GetFullPath(last.ApplicationPath) == FileHelper.GetFullPath(SelectedGame.ApplicationPath));
                var appPlayCount = lastApp == null ? 1 : lastApp.PlayCount + 1;
                Root.DataManager.BackgroundReloadSave(() =>
                {
                    if (!Root.DataManager.Games.ContainsKey(gameId))
                        return;

                    var g = Root.DataManager.Games[gameId];
                    // The match is repeated against the reloaded game, and the tracker is started
                    // with that application, which may be null.
                    var a = g.AdditionalApplications.FirstOrDefault(last => FileHelper.GetFullPath(last.ApplicationPath) == FileHelper.GetFullPath(g.ApplicationPath));
                    if (a != null)
                    {
                        a.LastPlayed = DateTime.Now;
                        a.PlayCount = appPlayCount;
                    }
                    g.LastPlayedDate = DateTime.Now;
                    g.PlayCount = playCount;
                    GameTimeTracker.Start(g, a);
                });
            }
            else
            {
                // Failure path: the view is closed before the error is shown.
                activity?.CloseAndDispose();
                App.MainViewModel.ShowMessage(msg, percentageWidth: 0.5f, percentageHeight: 0.34f, closeAction: Music.Resume);
            }
        }

        #endregion
    }
}
