/*
 * Polls game controllers on a background thread and turns binding presses into main-screen
 * actions, most of them sent to the UI thread through Threading.Invoke. StartControllerPolling
 * stores a fresh Guid in m_ControllerLoopId and starts a background thread that hands that Guid
 * and the thread being replaced to WaitForThreadThenPoll. The shared id is how a running
 * PollControllers loop learns it has been replaced. Each pass reads the theme-specific settings,
 * gets a status snapshot from GameControllerHandler and lets controller automation act first. If
 * automation does not claim the pass, input goes to the pause view, the inactive-window handling,
 * an app-wide override, or the main binding chain, in that order. The smaller methods are what
 * some bindings reach, plus the update check, pausing filter video and the test for whether the
 * game pause screen may be shown.
 */
#nullable enable
using Caliburn.Micro;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.BigBox.MenuActions;
using Unbroken.ValtaLor.Windows.Controls.CoverFlow;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.GameControllers;
using Unbroken.ValtaLor.Windows.Native;
using Unbroken.ValtaLor.Windows.Views;

namespace Unbroken.ValtaLor.Windows.BigBox.ViewModels
{
    public partial class MainViewModel : PropertyChangedBase, IBigBoxMainViewModel
    {
        /// <summary>
        /// Controller poll loop; it blocks with Thread.Sleep, so it has to run on its own thread.
        /// It keeps running only while m_ControllerLoopId still equals the Guid it was started with, so
        /// assigning a new Guid ends this loop at its next pass, and a loop started with that new
        /// Guid takes over.
        /// </summary>
        private void PollControllers(Guid loopId)
        {
            // Starting at now means the first pass measures a gap of about zero and so sleeps
            // close to the full 25 ms.
            DateTime lastPassEnd = DateTime.Now;
            // App.Exiting is read once per pass. It is the only exit apart from the id check
            // below, so a loop blocked inside a pass ends only after that pass finishes.
            while (!App.Exiting)
            {
                // The id is compared only at the top of a pass. If StartControllerPolling assigns
                // a new id in the middle of a pass, that pass still finishes, and the loop returns
                // at its next pass.
                if (m_ControllerLoopId != loopId)
                    return;
                DateTime now = DateTime.Now;
                TimeSpan timeSpan = now.Subtract(lastPassEnd);
                // lastPassEnd is reset after every pass, so this measures only the gap since the
                // previous pass ended. The sleep pads that gap out to 25 ms, about 40 passes a
                // second when passes are quick. The cast truncates: 10.7 ms elapsed gives
                // Thread.Sleep(15), and 24.9 ms gives Thread.Sleep(1).
                if (timeSpan.TotalMilliseconds < 25.0)
                    Thread.Sleep(25 - (int)timeSpan.TotalMilliseconds);
                // With no WPF Application object there is nothing to drive. The pass does no
                // controller work but still resets lastPassEnd, so the loop keeps sleeping rather
                // than spinning.
                if (Application.Current != null)
                {
                    // Settings are read again on every pass, so a theme or gamepad setting change
                    // is seen at the next pass. A null DataManager gives null settings through the
                    // null-conditional, and that pass is skipped.
                    BigBoxSettings? bigBoxSettings = Root.DataManager?.GetCurrentThemeSpecificBigBoxSettings();
                    if (bigBoxSettings == null)
                    {
                        // Each early continue resets lastPassEnd first. Without that, the measured
                        // gap would grow past 25 ms after the first skip, the sleep would never
                        // run, and the loop would spin with no pause.
                        lastPassEnd = DateTime.Now;
                        continue;
                    }
                    // The status is built from four settings: the chosen gamepad id and name,
                    // whether all controllers count, and the compatibility flag. Every binding
                    // query below reads this one snapshot, so all of them in a pass see the same
                    // input.
                    GameControllerStatus gameControllerStatus = GameControllerHandler.GetStatus(bigBoxSettings.GamepadId, bigBoxSettings.GamepadName, bigBoxSettings.UseAllControllers, bigBoxSettings.ProblematicControllerCompatibility);
                    if (gameControllerStatus == null)
                    {
                        lastPassEnd = DateTime.Now;
                        continue;
                    }
                    // A false result means normal handling goes ahead below. A true result sends
                    // the pass to the final else, which only calls StopAttractModeAndDemo, so no other
                    // binding is acted on in that pass.
                    if (!GameControllerHandler.ProcessControllerAutomation(gameControllerStatus, InputAction.IncreaseVolume, InputAction.DecreaseVolume, InputAction.ShowValtaLor, InputAction.DismissOverlay, InputAction.Return, new Action(GamePause), InputAction.ShowSystemPauseScreen))
                    {
                        // While the pause view exists, every binding goes to HandlePauseViewInput and none
                        // of the main-screen handling below runs.
                        MainPauseView instance1 = MainPauseView.Instance;
                        // The pause view is checked before the main-window state, so pause input
                        // is handled even while another window is active.
                        if (instance1 != null)
                        {
                            // The pause view gets the same status snapshot. It is then reset, so
                            // main-screen bindings are never acted on while that view exists.
                            HandlePauseViewInput(instance1, gameControllerStatus);
                            lastPassEnd = DateTime.Now;
                            continue;
                        }
                        // When the main window is not active, only Return, which aborts the
                        // startup view (ignored once FocusGameStarted is set), and the capture of
                        // the game's screen are checked.
                        if (!State.MainWindowActive)
                        {
                            MainStartupView instance2 = MainStartupView.Instance;
                            // instance2 can be null when no startup view is showing. In that case
                            // a Return press in this state does nothing.
                            if (instance2 != null && !instance2.FocusGameStarted && gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Return))
                                instance2.IsAborted = true;
                            // CanCapture is tested after the press, so the press is only acted on
                            // when capturing is currently possible.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ScreenCapture) && ScreenCapture.CanCapture)
                                ScreenCapture.CaptureActiveWindow();
                            lastPassEnd = DateTime.Now;
                            continue;
                        }
                        // When App.ProcessGameControllersOverride is set, the whole snapshot goes
                        // to it and none of the bindings below are checked.
                        if (App.ProcessGameControllersOverride == null)
                        {
                            // Each action is handed to Threading.Invoke at
                            // DispatcherPriority.Send, the highest dispatcher priority, so it
                            // reaches the UI thread from this loop. StopAttractModeAndDemo is always called
                            // before the dispatch.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Accept))
                            {
                                // StopAttractModeAndDemo is called directly on this polling
                                // thread. Only the action itself goes through Threading.Invoke.
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnEnter());
                            }
                            // Return works as a short press or a long hold. returnHoldStart stores
                            // when the hold began and m_ReturnHoldHandled makes the long-hold
                            // action fire once per hold. Releasing the binding clears both.
                            // OnEscape is only checked in a pass where the binding is not reported
                            // as held.
                            if (!gameControllerStatus.GetIsBindingHeldForAction(InputAction.Return))
                            {
                                // Resetting both fields on every pass where Return is not held
                                // means the next hold starts its 3-second count from zero.
                                returnHoldStart = new DateTime?();
                                m_ReturnHoldHandled = false;
                                if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Return))
                                {
                                    StopAttractModeAndDemo();
                                    Threading.Invoke(DispatcherPriority.Send, () => OnEscape());
                                }
                            }
                            else
                            {
                                // The hold start is recorded in the first pass that sees the
                                // binding held. Example: the hold begins at t=0 s and passes run
                                // every 25 ms, so the pass at or after t=3.0 s fires once, and
                                // later passes skip because m_ReturnHoldHandled is true.
                                DateTime? nullable1 = returnHoldStart;
                                DateTime dateTime1 = nullable1.GetValueOrDefault();
                                if (!nullable1.HasValue)
                                {
                                    dateTime1 = DateTime.Now;
                                    returnHoldStart = new DateTime?(dateTime1);
                                }
                                if (!m_ReturnHoldHandled)
                                {
                                    // returnHoldStart always has a value here, because the lines
                                    // just above fill it in when it was empty.
                                    TimeSpan timeSpan1 = DateTime.Now.Subtract(returnHoldStart.Value);
                                    // Holding for 3 seconds, about 120 passes at 25 ms, fires
                                    // OnEscape(true) once. It does not fire again until Return has
                                    // been released and held again.
                                    if (timeSpan1.TotalSeconds >= 3.0)
                                    {
                                        // The flag is set before the dispatch, so the next pass,
                                        // 25 ms later, does not fire a second time even if
                                        // OnEscape(true) has not yet run.
                                        m_ReturnHoldHandled = true;
                                        StopAttractModeAndDemo();
                                        Threading.Invoke(DispatcherPriority.Send, () => OnEscape(true));
                                    }
                                }
                            }
                            // These bindings are separate if statements, not else-ifs. Several
                            // actions pressed in the same pass are each dispatched, in the order
                            // written here.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Exit))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnExit());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.FlipBoxArt))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnFlipBox());
                            }
                            // Next is dispatched in every pass where it is just pressed or
                            // reported held. A held binding therefore pages again each pass, up to
                            // about 40 times a second at the fastest pacing.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Next) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.Next))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnPageDown());
                            }
                            // Previous follows the same press-or-held rule as Next.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Previous) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.Previous))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnPageUp());
                            }
                            // Play is skipped when Accept was also just pressed in the same pass,
                            // so a shared or simultaneous press runs only OnEnter.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.PlaySelectedGame) && !gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Accept))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnPlay());
                            }
                            // This binding calls OnPlayMusic, as written.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.PlaySelectedGameVideo))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnPlayMusic());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowImages))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnViewImages());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ViewModel))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnViewModel());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ChangeView))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnSwitchView());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ChangeVideoImageMode))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnSwitchImageType());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayContextMenu))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => OnShowGameDetailsScreen());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Search))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowSearchPopup());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Filter))
                            {
                                StopAttractModeAndDemo();
                                // ActiveViewModel is read when the dispatched lambda runs. If that
                                // view is not a games view, ShowFilterPopup receives null filters.
                                Threading.Invoke(DispatcherPriority.Send, () => ShowFilterPopup((ActiveViewModel as GamesViewModelBase)?.Filters));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.NextVideo))
                            {
                                StopAttractModeAndDemo();
                                // The lambda captures the bigBoxSettings read at the start of this
                                // pass and passes them to the track change.
                                Threading.Invoke(DispatcherPriority.Send, () => NextMusicTrack(bigBoxSettings));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.PreviousVideo))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => PreviousMusicTrack(bigBoxSettings));
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.IncreaseVolume))
                            {
                                StopAttractModeAndDemo();
                                // Volume changes go through NativeMethods. They are still
                                // dispatched to the UI thread like the other actions.
                                Threading.Invoke(DispatcherPriority.Send, () => NativeMethods.VolumeUp());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DecreaseVolume))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => NativeMethods.VolumeDown());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayPlatformHome))
                            {
                                StopAttractModeAndDemo();
                                // The DisplayPlatformHome binding calls ShowDiscoverPage.
                                Threading.Invoke(DispatcherPriority.Send, () => ShowDiscoverPage());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayPlatforms))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowPlatforms());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayPlatformCategories))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowPlatformCategories());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayPlaylists))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowPlaylists());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayAllGames))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowAllGames());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayGenres))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowGenres());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayDevelopers))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowDevelopers());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayPublishers))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowPublishers());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayRatings))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowRatings());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayPlayModes))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowPlayModes());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayRegions))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowRegions());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplaySeries))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowSeries());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplayStatuses))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowStatuses());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.DisplaySources))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowSources());
                            }
                            // StartAttractMode and RandomGame presses are ignored while the
                            // discovery page is active.
                            if (!(ActiveViewModel is DiscoveryPageViewModel) && gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.StartAttractMode))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => StartAttractMode());
                            }
                            if (!(ActiveViewModel is DiscoveryPageViewModel) && gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RandomGame))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => StartWheelSpin());
                            }
                            // ChangeTheme is ignored while Big Box is locked.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ChangeTheme) && !Root.StateManager.IsBigBoxLocked)
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowSwitchThemePopup());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ViewGameAchievements))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowSelectedGameAchievements());
                            }
                            // The profile binding is ignored while App.MainViewModel has a popup
                            // open. OpenAchievementProfileMenuAction.Go is called directly on this
                            // polling thread, not through Threading.Invoke.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ViewAchievementsProfile) && App.MainViewModel.PopupViewModel == null)
                            {
                                StopAttractModeAndDemo();
                                OpenAchievementProfileMenuAction.Go();
                            }
                            // High scores carry the same guard: nothing happens while a popup is
                            // open.
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ViewCommunityHighScores) && App.MainViewModel.PopupViewModel == null)
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowSelectedGameHighScores());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.SetStarRating))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ShowSelectedGameStarRating());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ZoomIn))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ZoomActiveViewIn());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ZoomOut))
                            {
                                StopAttractModeAndDemo();
                                Threading.Invoke(DispatcherPriority.Send, () => ZoomActiveViewOut());
                            }
                            if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.Lock))
                            {
                                StopAttractModeAndDemo();
                                // The select sound and the lock toggle run in one dispatched
                                // action, so the sound always comes before LockUnlock.
                                Threading.Invoke(DispatcherPriority.Send, () => { Sound?.PlaySelect(); LockUnlock(); });
                            }
                            // The release is not tested against the discovery page, so a wheel
                            // spin started anywhere stops when RandomGame is let go.
                            // StopAttractModeAndDemo is not called on release.
                            if (gameControllerStatus.GetWasBindingJustReleasedForAction(InputAction.RandomGame))
                                Threading.Invoke(DispatcherPriority.Send, () => StopWheelSpin());
                            // From here on, calls are made directly on this polling thread, not
                            // through Threading.Invoke. While a model preview is active, its
                            // translate, rotate and zoom replace the whole navigation chain below.
                            // That also skips the ScreenCapture capture, ShowSystemMenu,
                            // OpenIndex and FlowModel rotation.
                            ModelPreviewViewModel previewViewModel = ActiveViewModel as ModelPreviewViewModel;
                            if (previewViewModel != null)
                            {
                                // Digital mode is chosen when any of the four menu bindings is set
                                // and is not an axis, or when all four axis values are exactly
                                // zero. Example: only axis bindings, with MenuLeft at 0.6 and the
                                // others at 0, gives the analog branch with (0.6, 0, 0, 0). A
                                // stick at rest with all values 0 gives the digital branch.
                                if (gameControllerStatus.GetIsBindingSet(InputAction.MenuLeft) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.MenuLeft) || gameControllerStatus.GetIsBindingSet(InputAction.MenuRight) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.MenuRight) || gameControllerStatus.GetIsBindingSet(InputAction.MenuUp) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.MenuUp) || gameControllerStatus.GetIsBindingSet(InputAction.MenuDown) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.MenuDown) || (gameControllerStatus.GetAxisValueForAction(InputAction.MenuLeft) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.MenuRight) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.MenuUp) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.MenuDown) == 0.0))
                                {
                                    // Each direction is true if it was just pressed or is held
                                    // this pass. The order passed is left, right, up, down.
                                    previewViewModel.TranslateModel(gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MenuLeft) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.MenuLeft), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MenuRight) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.MenuRight), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MenuUp) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.MenuUp), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MenuDown) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.MenuDown));
                                }
                                else
                                {
                                    double axisValueForAction1 = gameControllerStatus.GetAxisValueForAction(InputAction.MenuLeft);
                                    double axisValueForAction2 = gameControllerStatus.GetAxisValueForAction(InputAction.MenuRight);
                                    double axisValueForAction3 = gameControllerStatus.GetAxisValueForAction(InputAction.MenuUp);
                                    double axisValueForAction4 = gameControllerStatus.GetAxisValueForAction(InputAction.MenuDown);
                                    // The raw axis values are passed in the same left, right, up,
                                    // down order, so the preview can move in proportion to how far
                                    // the stick is pushed.
                                    previewViewModel.TranslateModel(axisValueForAction1, axisValueForAction2, axisValueForAction3, axisValueForAction4);
                                }
                                // Rotation picks digital or analog by the same rule as
                                // translation, using the four RotateModel bindings.
                                if (gameControllerStatus.GetIsBindingSet(InputAction.RotateModelLeft) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateModelLeft) || gameControllerStatus.GetIsBindingSet(InputAction.RotateModelRight) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateModelRight) || gameControllerStatus.GetIsBindingSet(InputAction.RotateModelUp) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateModelUp) || gameControllerStatus.GetIsBindingSet(InputAction.RotateModelDown) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateModelDown) || (gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelLeft) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelRight) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelUp) == 0.0 && gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelDown) == 0.0))
                                {
                                    previewViewModel.RotateModel(gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateModelLeft) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateModelLeft), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateModelRight) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateModelRight), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateModelUp) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateModelUp), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateModelDown) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateModelDown));
                                }
                                else
                                {
                                    double axisValueForAction1 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelLeft);
                                    double axisValueForAction2 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelRight);
                                    double axisValueForAction3 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelUp);
                                    double axisValueForAction4 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelDown);
                                    previewViewModel.RotateModel(axisValueForAction1, axisValueForAction2, axisValueForAction3, axisValueForAction4);
                                }
                                // Zoom repeats in every pass while the binding is held, unlike the
                                // single dispatched zoom in the chain above.
                                if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ZoomIn) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.ZoomIn))
                                    previewViewModel.ZoomIn();
                                if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ZoomOut) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.ZoomOut))
                                    previewViewModel.ZoomOut();
                            }
                            else if (gameControllerStatus.GetIsBindingHeldForAction(InputAction.MenuUp))
                            {
                                // Only the first branch that matches in this else-if chain runs.
                                // Held is tested before just-pressed, and vertical before
                                // horizontal, so pressing up and right together in one pass
                                // handles only up. Each call is passed whether the crossing pair
                                // of directions is inactive.
                                StopAttractModeAndDemo();
                                OnUpHeld(gameControllerStatus.GetAreBindingsInactive(InputAction.MenuLeft, InputAction.MenuRight));
                            }
                            else if (gameControllerStatus.GetIsBindingHeldForAction(InputAction.MenuDown))
                            {
                                // MenuDown held, like MenuUp held, is given whether MenuLeft and
                                // MenuRight are inactive.
                                StopAttractModeAndDemo();
                                OnDownHeld(gameControllerStatus.GetAreBindingsInactive(InputAction.MenuLeft, InputAction.MenuRight));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MenuUp))
                            {
                                StopAttractModeAndDemo();
                                // A single up press is reached only when neither vertical
                                // direction is reported held.
                                OnUp(gameControllerStatus.GetAreBindingsInactive(InputAction.MenuLeft, InputAction.MenuRight));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MenuDown))
                            {
                                StopAttractModeAndDemo();
                                OnDown(gameControllerStatus.GetAreBindingsInactive(InputAction.MenuLeft, InputAction.MenuRight));
                            }
                            else if (gameControllerStatus.GetIsBindingHeldForAction(InputAction.MenuLeft))
                            {
                                StopAttractModeAndDemo();
                                // Horizontal movement is reached only when no vertical binding is
                                // held or just pressed. It is given whether MenuUp and MenuDown
                                // are inactive.
                                OnLeftHeld(gameControllerStatus.GetAreBindingsInactive(InputAction.MenuUp, InputAction.MenuDown));
                            }
                            else if (gameControllerStatus.GetIsBindingHeldForAction(InputAction.MenuRight))
                            {
                                StopAttractModeAndDemo();
                                OnRightHeld(gameControllerStatus.GetAreBindingsInactive(InputAction.MenuUp, InputAction.MenuDown));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MenuLeft))
                            {
                                StopAttractModeAndDemo();
                                // A single left press is reached only when neither horizontal
                                // direction is reported held.
                                OnLeft(gameControllerStatus.GetAreBindingsInactive(InputAction.MenuUp, InputAction.MenuDown));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.MenuRight))
                            {
                                StopAttractModeAndDemo();
                                OnRight(gameControllerStatus.GetAreBindingsInactive(InputAction.MenuUp, InputAction.MenuDown));
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ScreenCapture) && ScreenCapture.CanCapture)
                            {
                                // Screen capture in the active window is reached only when no menu
                                // direction was handled in this pass.
                                ScreenCapture.CaptureActiveWindow();
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.ShowSystemMenu))
                            {
                                // This is called directly on the polling thread, with false as its
                                // argument.
                                ShowSystem(false);
                            }
                            else if (gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.OpenIndex))
                            {
                                // The type checks run in order and the first match wins, so
                                // GamesViewModelBase is reached only for views that none of the
                                // earlier types match. If no type matches, the press is ignored.
                                if (ActiveViewModel is FiltersViewModelBase viewModelBase)
                                    viewModelBase.IndexActive = true;
                                else if (ActiveViewModel is CoverFlowGamesViewModel coverFlowGamesViewModel)
                                    coverFlowGamesViewModel.IndexActive = true;
                                else if (ActiveViewModel is CoverFlowWithDetailsGamesViewModel coverFlowGameDetailsViewModel)
                                    coverFlowGameDetailsViewModel.IndexActive = true;
                                else if (ActiveViewModel is WheelGamesViewModel wheelGamesViewModel)
                                    wheelGamesViewModel.IndexActive = true;
                                else if (ActiveViewModel is GamesViewModelBase gamesViewModelBase)
                                    gamesViewModelBase.IndexActive = true;
                            }
                            else if (gameControllerStatus.GetIsBindingSet(InputAction.RotateModelLeft) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateModelLeft) || gameControllerStatus.GetIsBindingSet(InputAction.RotateModelRight) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateModelRight) || gameControllerStatus.GetIsBindingSet(InputAction.RotateModelUp) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateModelUp) || gameControllerStatus.GetIsBindingSet(InputAction.RotateModelDown) && !gameControllerStatus.GetIsBindingAnAxis(InputAction.RotateModelDown))
                            {
                                // FlowModel receives press-or-held flags, in left, right, up, down
                                // order.
                                FlowModel.RotateModels(gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateModelLeft) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateModelLeft), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateModelRight) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateModelRight), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateModelUp) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateModelUp), gameControllerStatus.GetWasBindingJustPressedForAction(InputAction.RotateModelDown) || gameControllerStatus.GetIsBindingHeldForAction(InputAction.RotateModelDown));
                            }
                            else
                            {
                                // This is the final fallback of the chain. It runs in any pass
                                // where nothing above matched, so FlowModel.RotateModels receives
                                // the current axis values on each such pass.
                                double axisValueForAction1 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelLeft);
                                double axisValueForAction2 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelRight);
                                double axisValueForAction3 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelUp);
                                double axisValueForAction4 = gameControllerStatus.GetAxisValueForAction(InputAction.RotateModelDown);
                                FlowModel.RotateModels(axisValueForAction1, axisValueForAction2, axisValueForAction3, axisValueForAction4);
                            }
                            // lastPassEnd is reset only after the whole chain has run, so the next
                            // pass's sleep is measured from the end of the work just done.
                            lastPassEnd = DateTime.Now;
                        }
                        else
                        {
                            // The override runs on this polling thread and gets the same snapshot,
                            // in place of all the built-in handling.
                            App.ProcessGameControllersOverride(gameControllerStatus);
                            lastPassEnd = DateTime.Now;
                        }
                    }
                    else
                    {
                        // Automation handled this pass, so only StopAttractModeAndDemo runs here.
                        StopAttractModeAndDemo();
                        // The pass is still timed from here, so automation passes keep the same 25
                        // ms pacing.
                        lastPassEnd = DateTime.Now;
                    }
                }
                else
                    lastPassEnd = DateTime.Now;
            }
        }

        /// <summary>
        /// (Re)starts controller polling. The new id ends the running loop at its next pass, and
        /// the new thread waits for that loop to end before it polls; with the gamepad disabled
        /// no new loop starts.
        /// </summary>
        private void StartControllerPolling()
        {
            // The new id is stored before the EnableGamepad check. Turning the gamepad off and
            // calling this therefore still ends a running loop at its next pass, and no
            // replacement starts.
            Guid id = m_ControllerLoopId = Guid.NewGuid();
            // Unlike the poll loop, this line uses no null-conditional on DataManager or on the
            // settings.
            BigBoxSettings settings = Root.DataManager.GetCurrentThemeSpecificBigBoxSettings();
            if (!settings.EnableGamepad)
                return;
            // The handler is set up with the current settings before the thread that reads from it
            // is created.
            GameControllerHandler.Initialize(true, settings.UseAllControllers, settings.GamepadId, settings.GamepadName);
            // previous holds the thread being replaced, or null on the first start. It is passed
            // by ref with the new id to WaitForThreadThenPoll.
            Thread? previous = m_ControllerThread;
            // A background thread does not keep the process alive, so an exit can complete even
            // while a pass is sleeping.
            m_ControllerThread = new Thread(() => WaitForThreadThenPoll(ref previous, id)) { IsBackground = true };
            m_ControllerThread.Start();
        }

        // Controller bindings whose keyboard counterparts HandleKeyDown handles inline.

        /// <summary>
        /// Start attract mode at once (the keyboard's Start Attract Mode).
        /// </summary>
        private void StartAttractMode()
        {
            // TimerElapsed is called straight after Initialize with this and null arguments, so
            // attract mode starts at once instead of waiting for its timer.
            App.AttractMode.Initialize();
            App.AttractMode.TimerElapsed(this, null);
        }

        /// <summary>
        /// Wheel spin: starts on the press and stops with the release (StopWheelSpin).
        /// </summary>
        private void StartWheelSpin()
        {
            // Both flags are set before Initialize and TimerElapsed run. WheelSpinPressed is
            // cleared by StopWheelSpin when RandomGame is released.
            App.AttractMode.WheelSpinEnabled = true;
            App.AttractMode.WheelSpinPressed = true;
            App.AttractMode.Initialize();
            App.AttractMode.TimerElapsed(this, null);
        }

        /// <summary>
        /// Only the pressed flag is cleared here. WheelSpinEnabled stays as StartWheelSpin set it.
        /// </summary>
        private void StopWheelSpin() => App.AttractMode.WheelSpinPressed = false;

        /// <summary>
        /// Achievements and star rating act on the selected game of a games view.
        /// </summary>
        private void ShowSelectedGameAchievements()
        {
            // If the active view is not a games view, or no game is selected, nothing is shown.
            Game? game = (ActiveViewModel as GamesViewModelBase)?.SelectedGame;
            if (game != null)
                ShowAchievementsPopup(game);
        }

        /// <summary>
        /// The star rating callback passes each new value, together with the games view captured
        /// here, to RefreshGameOnValueChanged.
        /// </summary>
        private void ShowSelectedGameStarRating()
        {
            GamesViewModelBase? gamesViewModel = ActiveViewModel as GamesViewModelBase;
            // gamesViewModel is captured by the callback, so the refresh goes to the view that was
            // active when the popup opened, even if the active view changes later.
            if (gamesViewModel?.SelectedGame != null)
                ShowStarRatingPopup(gamesViewModel.SelectedGame, value => RefreshGameOnValueChanged(gamesViewModel, value));
        }

        /// <summary>
        /// Zoom goes to a web view or an achievements popup.
        /// </summary>
        private void ZoomActiveViewIn()
        {
            (ActiveViewModel as WebViewModel)?.ZoomIn();
            (ActiveViewModel as AchievementsPopupViewModel)?.ZoomIn();
        }

        /// <summary>
        /// Both casts are tried. When the active view is neither a web view nor an achievements
        /// popup, zooming does nothing.
        /// </summary>
        private void ZoomActiveViewOut()
        {
            (ActiveViewModel as WebViewModel)?.ZoomOut();
            (ActiveViewModel as AchievementsPopupViewModel)?.ZoomOut();
        }

        /// <summary>
        /// The updater checks for a newer release and calls back, on the UI thread, the popup that
        /// fits it.
        /// </summary>
        private void CheckForUpdates()
        {
            // Six callbacks are passed: official and beta popups for an update that is available,
            // expired or downloaded.
            BackgroundUpdater.CheckForUpdates(ShowOfficialUpdatePopup, ShowBetaUpdatePopup, ShowOfficialUpdateExpiredPopup, ShowBetaUpdateExpiredPopup, ShowOfficialUpdateDownloadedPopup, ShowBetaUpdateDownloadedPopup);
        }

        /// <summary>
        /// Update checking is on unless the setting is explicitly false; an unset value counts as
        /// enabled. CheckForUpdates is queued, so this method returns without waiting for it.
        /// </summary>
        private void QueueUpdateCheck()
        {
            // The HasValue test comes first, so Value is only read when a value is present. Null
            // or true queues the check, and only false skips it.
            if (!Root.DataManager.Settings.CheckForUpdates.HasValue || Root.DataManager.Settings.CheckForUpdates.Value)
            {
                // Threading.Queue is given the method as an Action.
                Threading.Queue(new Action(CheckForUpdates));
            }
        }

        private void PauseFiltersVideo()
        {
            // Only filter views have their video paused. For any other active view this call does
            // nothing.
            FiltersViewModelBase viewModelBase = ActiveViewModel as FiltersViewModelBase;
            if (viewModelBase == null)
                return;
            viewModelBase.PauseVideo();
        }

        /// <summary>
        /// Returns true only when the theme allows the pause screen, the current game or emulator
        /// does not turn it off, a game is being played, and its launching process has not closed.
        /// </summary>
        public bool GamePauseValid()
        {
            if (!Root.DataManager.GetCurrentThemeSpecificBigBoxSettings().UsePauseScreen)
                return false;
            // The game's own setting wins when it overrides the defaults. Otherwise the emulator
            // can only turn the prompt off. Example: a game with no override on an emulator whose
            // UsePauseScreen is false gives false.
            bool prompt = true;
            if (GameBeingPlayed != null && GameBeingPlayed.OverrideDefaultPauseScreenSettings)
                prompt = GameBeingPlayed.UsePauseScreen;
            else if (EmulatorBeingRun != null && !EmulatorBeingRun.UsePauseScreen)
                prompt = false;
            if (prompt)
            {
                // The launching process is read from GameBase, not from the game instance, and a
                // null process gives false.
                Process launchingProcess = Unbroken.ValtaLor.Data.GameBase.LaunchingProcess;
                if (GameBeingPlayed != null && launchingProcess != null && !launchingProcess.HasClosed())
                    return true;
            }
            // Reached when the prompt is off, no game is being played, there is no launching
            // process, or it has closed.
            return false;
        }
    }
}
