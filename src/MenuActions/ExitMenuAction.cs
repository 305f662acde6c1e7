/*
 * Runs a blocking shutdown of the application in a fixed order. It records closing telemetry, sets
 * App.Exiting and notifies every system-events plugin. It then stops the controller thread,
 * keyboard automation, LED support and audio, hides the windows, and restores the taskbar and
 * cursor. Next it waits for the cloud sync and the save thread, deletes the temp folder, stops the
 * background updater, makes a backup and runs the optional before-quit callback. Last, it shuts
 * down CEF, waits for telemetry and calls Application.Shutdown, with window, CEF and application
 * steps wrapped in Threading.Invoke.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.MenuActions;
using CefSharp;

namespace Unbroken.ValtaLor.Windows.BigBox.MenuActions
{
	public class ExitMenuAction : MenuActionBase
	{
		/// <summary>
		/// Optional callback that runs after the backup and before CEF shutdown; the one-argument
		/// constructor leaves it null, so the ?. call skips it.
		/// </summary>
		private readonly Action m_BeforeFinalQuit;

		public ExitMenuAction(Game game) : base(game) { }

		public ExitMenuAction(Game game, Action beforeFinalQuit) : base(game)
		{
			m_BeforeFinalQuit = beforeFinalQuit;
		}

		/// <summary>
		/// switchingToValtaLor only changes the message passed to Telemetry.AppClosed.
		/// </summary>
		public void OnEnter(bool switchingToValtaLor)
		{
			Telemetry.AppClosing();

			Root.Logging.PublishInfo("Big Box Beginning Shutdown Process...");

			App.Exiting = true;

			// A plugin that throws is logged and skipped, so the other plugins and the rest of the
			// shutdown still run.
			foreach (var sep in Root.SystemEventsPlugins.Values)
			{
				try
				{
					sep.OnEventRaised("BigBoxShutdownBeginning");
				}
				catch (Exception ex)
				{
					Root.Logging.PublishIgnoredException(ex);
				}
			}

			Root.Logging.PublishInfo("Big Box Shutdown: Killing Controller Thread...");

			App.MainViewModel?.KillControllerThread();

			Root.Logging.PublishInfo("Big Box Shutdown: Killing Keyboard Automation...");

			Threading.Invoke(KeyboardAutomation.Kill);

			Root.Logging.PublishInfo("Big Box Shutdown: Clearing View Models...");

			if (App.MainViewModel != null)
			{
				App.MainViewModel.ActiveViewModel = null;
			}

			Thread.Sleep(700);

			Root.Logging.PublishInfo("Big Box Shutdown: Shutting Down LEDBlinky Support...");

			LedBlinky.FrontendQuit();

			Root.Logging.PublishInfo("Big Box Shutdown: Closing Windows...");

			Threading.Invoke(() =>
			{
				if (App.MainView != null)
				{
					App.MainView.Hide();
				}
				if (App.MarqueeView != null)
				{
					App.MarqueeView.Hide();
				}
			});

			Root.Logging.PublishInfo("Big Box Shutdown: Unhiding Taskbar...");

			// The taskbar is shown again only when the setting to hide it is on.
			if (DataManager.HideTaskbar)
			{
				Taskbar.Show();
			}

			Root.Logging.PublishInfo("Big Box Shutdown: Unhiding Cursor...");

			SystemCursor.ShowSystemCursor();

			Root.Logging.PublishInfo("Big Box Shutdown: Saving Selections...");

			(App.MainViewModel?.ActiveViewModel as FiltersViewModelBase)?.SaveLastSelectedChild();

			Root.Logging.PublishInfo("Big Box Shutdown: Shutting Down Audio Engine...");

			App.MainViewModel?.Sound?.KillDeviceReleaseThread();

			Root.Logging.PublishInfo("Big Box Shutdown: Waiting for Save Process to Complete...");

			Root.DataManager?.SyncCloudData(false, true);

			// Polls every 500 ms with no upper limit, so shutdown does not go on until the save
			// thread has ended.
			while (DataManager.SavingThreadStillAlive)
			{
				Thread.Sleep(500);
			}

			Root.Logging.PublishInfo("Big Box Shutdown: Removing Temporary Files...");

			// Any failure to delete the temp folder is logged and ignored so that shutdown
			// continues.
			try
			{
				Directory.Delete(Paths.GetTempFolderPath(), true);
			}
			catch (Exception ex)
			{
				Root.Logging.PublishIgnoredException(ex);
			}

			Root.Logging.PublishInfo("Big Box Shutdown: Killing Background Updater...");

			BackgroundUpdater.KillBackgroundUpdaterThread();

			Root.Logging.PublishInfo("Big Box Shutdown: Running Automatic Data Backup...");

			DataBackup.AutoBackup("Automatic Big Box Shutdown Data Backup");

			Root.Logging.PublishInfo("Big Box Shutdown: Invoking Before Final Quit...");

			m_BeforeFinalQuit?.Invoke();

			Threading.Invoke(() =>
			{
				Root.Logging.PublishInfo("Big Box Shutdown: Shutting Down CEF...");

				try
				{
					Cef.ShutdownWithoutChecks();
				}
				catch (Exception ex)
				{
					Root.Logging.PublishIgnoredException(ex);
				}
			});

			Telemetry.AppClosed(switchingToValtaLor ? "Switching to ValtaLor..." : null);

			Telemetry.WaitToFinish();

			Threading.Invoke(() =>
			{
				Root.Logging.PublishInfo("Big Box Shutdown: Final Shutdown");

				Application.Current?.Shutdown();
			});
		}

		/// <summary>
		/// The menu entry passes false, so no switching message goes to telemetry.
		/// </summary>
		public override void OnEnter()
		{
			OnEnter(false);
		}
	}
}
