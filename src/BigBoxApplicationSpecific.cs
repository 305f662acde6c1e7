/*
 * Fits the shared application hooks to the full-screen interface. Screen size comes from the main
 * view, messages and errors are shown through the main view model, and a ROM import request only
 * logs a warning. The two confirmation methods show a popup through Threading.Invoke at Input
 * priority. They then block the calling thread, polling every 100 ms, until the popup's close
 * callback sets a flag; the button callbacks write the result into locals that the method returns.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.BigBox.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Application = System.Windows.Application;
using AdditionalApplication = Unbroken.ValtaLor.Windows.Data.AdditionalApplication;
using Game = Unbroken.ValtaLor.Windows.Data.Game;

namespace Unbroken.ValtaLor.Windows.BigBox
{
    public class BigBoxApplicationSpecific : ApplicationSpecific
    {
        public override double GetScreenHeight() => App.MainView.ActualHeight;

        public override double GetScreenWidth() => App.MainView.ActualWidth;

        public override void KillStartupVideo()
        {
            // There is nothing to do when no startup video process exists or it has already
            // closed.
            if (App.StartupVideoProcess == null || App.StartupVideoProcess.HasClosed())
            {
                return;
            }

            App.StartupVideoProcess.Kill();
            // Waiting after Kill means the process has ended before the caller continues.
            App.StartupVideoProcess.WaitForExit();
        }

        public override void RunRomImport(RomImportTask task)
        {
            // ROMs are imported in the desktop app; the full-screen program has no import screens.
            Root.Logging.PublishWarning("A ROM import was requested, but the full-screen program cannot run imports.");
        }

        /// <summary>
        /// Returns false without asking when settings say to skip this warning for the game, the
        /// app and the command line. Otherwise it returns true unless the user confirms, because
        /// the confirm callback sets shouldStop to false.
        /// </summary>
        public override bool ShouldStopForMissingDependencies(Game game, AdditionalApplication app = null,
                                                              string overwriteCommandLine = null)
        {
            var shouldStop = true;
            if (!Root.DataManager.Settings.ShouldAvoidDependencyWarning(game, app, overwriteCommandLine))
            {
                var popupClosed = false;
                Threading.Invoke(() => App.MainViewModel.ShowPopup(
                    new ConfirmPopupViewModel(Strings.LabelMissingDependencyFiles,
                        Strings.MessageHeadsUpExclamationMissingDependenciesBigBox, () => shouldStop = false,
                        true, null, null, null, 0.5, 0.34, () => popupClosed = true)), DispatcherPriority.Input);
                // There is no timeout: the method returns only after the popup's close callback
                // has run.
                while (!popupClosed)
                {
                    Thread.Sleep(100);
                }

                return shouldStop;
            }

            return false;
        }

        /// <summary>
        /// Asks in a popup and waits for the answer: true for yes, false for no, null when the popup
        /// is closed without an answer. Like ShouldStopForMissingDependencies, it must not be called
        /// on the UI thread.
        /// </summary>
        public override bool? PromptYesNo(string prompt)
        {
            bool? answer = null;
            var popupClosed = false;
            Threading.Invoke(() => App.MainViewModel.ShowPopup(
                new ConfirmPopupViewModel(null, prompt, () => answer = true, true, () => answer = false,
                    null, null, 0.5, 0.34, () => popupClosed = true)), DispatcherPriority.Input);
            // This is the same open-ended wait as in ShouldStopForMissingDependencies.
            while (!popupClosed)
            {
                Thread.Sleep(100);
            }

            return answer;
        }

        public override void ShowEmulatorNotConfiguredMessage(Game game, AdditionalApplication app = null)
        {
            // The game and app arguments are not used, so every game gets the same fixed message.
            App.MainViewModel.ShowMessage(Strings.MessageGameCantBePlayedConfigureInValtaLor, null, true, 0.5f,
                0.34f);
        }

        public override void ShowError(string error)
        {
            App.MainViewModel.ShowMessage(error, null, true, 0.5f, 0.34f);
        }

        public override void ShowMessage(string message)
        {
            App.MainViewModel.ShowMessage(message, null, true, 0.5f, 0.34f);
        }

        /// <summary>Redraws the game in the games view on screen, when that view shows it.</summary>
        public override void UpdateGameUi(Game game)
        {
            Threading.Invoke(() =>
            {
                // Refreshes only when the non-popup active view is a games view whose selected
                // game is this one; otherwise nothing happens.
                if (App.MainViewModel.NonPopupActiveViewModel is GamesViewModelBase view && view.SelectedGame == game)
                {
                    view.RefreshGame();
                }
            });
        }
    }
}
