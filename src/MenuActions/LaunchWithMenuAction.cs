/*
 * Launches the game with a chosen emulator and command line. OnEnter can show a loading message,
 * then queues work that waits 500 ms and, inside Threading.Invoke, pauses music, runs the stop
 * callback and calls Game.PlayEmulator. A non-empty failure message is shown with Music.Resume as
 * its close action, and the flow ends there. On success each game-launching plugin is told, and
 * the play count and last-played date are saved in the background. The loading message is then
 * hidden after 5 seconds, or if none was shown, the refresh callback is handed to the main view
 * model.
 */
using System;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using System.Threading;
using System.Threading.Tasks;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
  public class LaunchWithMenuAction : MenuActionBase
  {
    private readonly System.Action m_StopAction;
    private readonly System.Action m_RefreshAction;
    private readonly Emulator m_Emulator;
    private readonly string m_CommandLine;

    public LaunchWithMenuAction(Game game, Emulator emulator, string commandLine, System.Action stopAction, System.Action refreshAction)
      : base(game)
    {
      m_StopAction = stopAction;
      m_RefreshAction = refreshAction;
      m_Emulator = emulator;
      m_CommandLine = commandLine;
    }

    public override void OnEnter()
    {
      var settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();

      if (settings.ShowLoadingGameMessage)
      {
        App.MainViewModel.ShowMessage(Properties.Strings.MessageLoadingGame, null, false, 0.4f, 0.3f, m_RefreshAction, null);
      }

      Threading.Queue(() =>
      {
        Thread.Sleep(500);

        Threading.Invoke(() =>
        {
          Music.Pause();

          m_StopAction?.Invoke();

          // A null or empty result counts as success; any other text is treated as the error to
          // show.
          var failureMessage = Game.PlayEmulator(Root.DataManager, null, FileHelper.GetFullPath(Game.ApplicationPath), m_Emulator.Id, null, m_CommandLine);

          if (!string.IsNullOrEmpty(failureMessage))
          {
            App.MainViewModel.ShowMessage(failureMessage, null, true, 0.5f, 0.34f, null, Music.Resume);
            return;
          }

          foreach (var glp in Root.GameLaunchingPlugins.Values)
          {
            try
            {
              glp.OnAfterGameLaunched(Game, null, m_Emulator);
            }
            catch (Exception ex)
            {
              Root.Logging.PublishIgnoredException(ex);
            }
          }

          // The id and the incremented count are captured before the background save, which looks
          // the game up again by id; a PlayCount of 4 is saved as 5.
          var updateGameId = Game.Id;
          var playCount = Game.PlayCount + 1;

          Root.DataManager.BackgroundReloadSave(() =>
          {
            if (Root.DataManager.Games.TryGetValue(updateGameId, out var game))
            {
              game.LastPlayedDate = DateTime.Now;
              game.PlayCount = playCount;
              GameTimeTracker.Start(game);
            }
          });

          if (settings.ShowLoadingGameMessage)
          {
            Task.Factory.StartNew(() =>
            {
              Thread.Sleep(5000);
            }).ContinueWith(t =>
            {
              App.MainViewModel.HidePopup();
            }, TaskScheduler.FromCurrentSynchronizationContext());
          }
          else
          {
            App.MainViewModel.RefreshAction = m_RefreshAction;
          }
        });
      });
    }
  }
}
