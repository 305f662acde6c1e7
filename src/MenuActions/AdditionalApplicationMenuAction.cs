/*
 * Launches a game's additional application from its menu item, pausing music first. An empty
 * launch result means success: each game-launching plugin is notified, then play counts,
 * last-played dates and time tracking are updated in a background save. Any other result is shown
 * as a message, and music resumes through it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions {
    public class AdditionalApplicationMenuAction : MenuActionBase {

        private readonly AdditionalApplication _App;

        public AdditionalApplicationMenuAction(Game game, AdditionalApplication app) : base(game) {
            _App = app;
        }

        public override void OnEnter() {

            Music.Pause();

            // Unset settings default to show commands off, ExitDosBox on and both pauses off.
            string message = _App.Launch(
                Root.DataManager.Settings.ShowCommands != null ? Root.DataManager.Settings.ShowCommands.Value : false,
                Root.DataManager.Settings.ExitDosBox != null ? Root.DataManager.Settings.ExitDosBox.Value : true,
                Root.DataManager.Settings.PauseBeforeCommands != null && Root.DataManager.Settings.PauseBeforeCommands.Value,
                Root.DataManager.Settings.PauseBeforeExit != null ? Root.DataManager.Settings.PauseBeforeExit.Value : false,
                Game
            );

            if (string.IsNullOrEmpty(message)) {

                foreach(IGameLaunchingPlugin plugin in Root.GameLaunchingPlugins.Values) {
                    // Each plugin call is isolated, so a throwing plugin is logged and stops
                    // neither the other plugins nor the stats update.
                    try {
                        plugin.OnAfterGameLaunched(Game, _App, App.MainViewModel.EmulatorBeingRun);
                    } catch (Exception ex) {
                        Root.Logging.PublishIgnoredException(ex);
                    }
                }

                // Stats are recorded only when the game is in the data set and IsManual() is
                // false.
                if (Root.DataManager.Games.ContainsKey(_App.GameId) && !(_App.IsManual())) {
                    string id = _App.Id;
                    string gameId = _App.GameId;
                    // Both new counts are computed now (a play count of 4 becomes 5), and the
                    // callback re-fetches the game by id before writing them.
                    int num = Root.DataManager.Games[_App.GameId].PlayCount + 1;
                    int num2 = _App.PlayCount + 1;
                    Root.DataManager.BackgroundReloadSave(delegate {

                        if (Root.DataManager.Games.TryGetValue(gameId, out var game)) {
                            game.LastPlayedDate = DateTime.Now;
                            game.PlayCount = num;

                            var addApp = game.AdditionalApplications.FirstOrDefault(ap => ap.Id == id);
                            if (addApp is null) {
                                // If the re-fetched game no longer has this application, time is
                                // tracked for the game alone.
                                GameTimeTracker.Start(game, null);
                            } else {
                                addApp.LastPlayed = DateTime.Now;
                                addApp.PlayCount = num2;

                                GameTimeTracker.Start(game, addApp);
                            }
                        }
                    });
                    return;
                }

            } else {
                // On failure, music stays paused until the Music.Resume action passed with the
                // message runs.
                App.MainViewModel.ShowMessage(message, null, true, 0.5f, 0.34f, null, new Action(Music.Resume));
            }
        }
    }
}
