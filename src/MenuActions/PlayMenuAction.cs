/*
 * Plays the selected game with the saved launch settings. OnEnter first stops for a game whose
 * emulator id equals the text of Guid.Empty, can show a loading message, and then queues work that
 * waits 500 ms. Inside Threading.Invoke that work pauses music, runs the stop callback and calls
 * Game.Play. On success it notifies each game-launching plugin and records play counts for the
 * game and any matching additional application in a background save. It then hides the loading
 * message after 5 seconds or passes on the refresh callback; on failure the message is shown with
 * Music.Resume as its close action.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	public class PlayMenuAction : MenuActionBase
	{
		private readonly System.Action m_StopAction;
		private readonly System.Action m_RefreshAction;

		public PlayMenuAction(Game game, System.Action stopAction, System.Action refreshAction) : base(game)
		{
			m_StopAction = stopAction;
			m_RefreshAction = refreshAction;
		}

		public override void OnEnter()
		{
			// A null emulator id falls through, because the ?? yields false.
			if (Game.EmulatorId?.Equals(Guid.Empty.ToString()) ?? false)
			{
				Root.ApplicationSpecific.ShowEmulatorNotConfiguredMessage(Game);

				return;
			}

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

					// Unset settings get fixed defaults: a null ExitDosBox counts as true, while
					// null ShowCommands, PauseBeforeCommands and PauseBeforeExit count as false.
					var failureMessage = Game.Play(
						Root.DataManager.Settings.ShowCommands ?? false,
						!Root.DataManager.Settings.ExitDosBox.HasValue || Root.DataManager.Settings.ExitDosBox.Value,
						Root.DataManager.Settings.PauseBeforeCommands ?? false,
						Root.DataManager.Settings.PauseBeforeExit.HasValue && Root.DataManager.Settings.PauseBeforeExit.Value,
						Root.DataManager,
						null,
						null,
						null,
						0,
						true
					);

					if (string.IsNullOrEmpty(failureMessage))
					{
						foreach (var glp in Root.GameLaunchingPlugins.Values)
						{
							try
							{
								glp.OnAfterGameLaunched(Game, null, App.MainViewModel.EmulatorBeingRun);
							}
							catch (Exception ex)
							{
								Root.Logging.PublishIgnoredException(ex);
							}
						}

						var updateGameId = Game.Id;
						var playCount = Game.PlayCount + 1;

						var addApp = Game.AdditionalApplications.FirstOrDefault(a => FileHelper.GetFullPath(a.ApplicationPath) == FileHelper.GetFullPath(Game.ApplicationPath));
						// The additional application whose full path matches the game's own path
						// is counted too; with no match the value is 1, and a PlayCount of 2 gives
						// 3.
						var addAppId = addApp?.PlayCount + 1 ?? 1;

						Root.DataManager.BackgroundReloadSave(() =>
						{
							if (Root.DataManager.Games.TryGetValue(updateGameId, out var game))
							{
								var updateApp = game.AdditionalApplications.FirstOrDefault(a => FileHelper.GetFullPath(a.ApplicationPath) == FileHelper.GetFullPath(game.ApplicationPath));

								if (updateApp != null)
								{
									updateApp.LastPlayed = DateTime.Now;
									updateApp.PlayCount = addAppId;
								}

								game.LastPlayedDate = DateTime.Now;
								game.PlayCount = playCount;

								Game = (Game)Root.DataManager.Games[updateGameId];

								GameTimeTracker.Start(game, updateApp);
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
					}
					else
					{
						App.MainViewModel.ShowMessage(failureMessage, null, true, 0.5f, 0.34f, null, Music.Resume);
					}
				});
			});
		}
	}
}
